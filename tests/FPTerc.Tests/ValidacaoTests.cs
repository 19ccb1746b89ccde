/*
 * Checks the third-party editor's validation at save time, on a fresh Tela in each test. A record
 * is filled so that every validator passes, then one field at a time is broken, and the exact list
 * of messages from Grava is compared in order before a corrected value shows the save going
 * through. Several tests also read back the stored record to show that a refused save left it
 * unchanged or that an accepted one wrote the expected type.
 */
using System.Windows.Forms;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Windows;
using ELDETEC.Windows.Forms;
using Xunit;

namespace FPTerc.Tests
{
    /// <summary>
    /// Joins the collection that runs Tela-based tests one at a time.
    /// </summary>
    [Collection("Tela")]
    public class ValidacaoTests
    {
        [Fact]
        public void Codigo_VazioZeroGrandeERepetido()
        {
            using (var tela = new Tela())
            {
                tela.PreencheTerceiro(TipoTerceiro.PrestadorServico);
                // Each pair is a typed code and the single message expected for it. The code "3"
                // belongs to a provider the fixture stores, and 70000 is above 65535, the largest
                // ushort.
                foreach (var caso in new[] { new[] { "", "É necessário informar um código" }, new[] { "0", "O código não pode ser 0(zero)" },
                    new[] { "70000", "O código possui um valor que excede o tamanho permitido" }, new[] { "3", "Este código já existe." } })
                {
                    tela.Digita("novoCodigoTextBox", caso[0]);
                    Assert.Equal(new[] { caso[1] }, tela.Grava());
                }
                // After the four refusals, the same form saves once the code is back to 40.
                tela.Digita("novoCodigoTextBox", "40");
                Assert.Empty(tela.Grava());
            }
        }

        [Fact]
        public void Classificacao_SemSuperiorZeroInvalidaERepetida()
        {
            using (var tela = new Tela())
            {
                tela.PreencheTerceiro(TipoTerceiro.PrestadorServico);
                // The fixture has no group "9", so 9.1 has no parent level; in 1.0 the last level
                // is zero.
                tela.Digita("classificacaoTextBox", "9.1");
                Assert.Equal(new[] { "Esta classificação não possui um nível superior válido" }, tela.Grava());
                tela.Digita("classificacaoTextBox", "1.0");
                Assert.Equal(new[] { "A classificação nao pode ser 0(zero)" }, tela.Grava());
                tela.Digita("classificacaoTextBox", "1.x");
                // Contains rather than Equal, because this value may bring more than one message.
                Assert.Contains("Classificação inválida.", tela.Grava());

                // Typing code 4 runs the code field's handlers and switches to stored provider 4.
                // The classification 1.01.001 belongs to provider 3 and is refused, while 1.01.002
                // is provider 4's own and saves.
                tela.Digita("codigoTextBox", "4");
                tela.Digita("classificacaoTextBox", "1.01.001");
                Assert.Equal(new[] { "Esta classificação já existe." }, tela.Grava());
                tela.Digita("classificacaoTextBox", "1.01.002");
                Assert.Empty(tela.Grava());
            }
        }

        [Fact]
        public void Grupo_ComFilhosNaoMudaDeClassificacao()
        {
            using (var tela = new Tela())
            {
                // Group 2 holds both providers under 1.01, so moving it to 1.02 is refused and the
                // stored classification stays 1.01.
                tela.Digita("codigoTextBox", "2");
                tela.Digita("classificacaoTextBox", "1.02");
                Assert.Equal(new[] { "Existem terceiros abaixo desta classificação" }, tela.Grava());
                Assert.Equal("1.01", tela.LeGravado(2).Classificacao);

                // With the classification kept, a change of name alone saves.
                tela.Digita("classificacaoTextBox", "1.01");
                tela.Digita("nomeTextBox", "Serviços gerais");
                Assert.Empty(tela.Grava());
                Assert.Equal("Serviços gerais", tela.LeGravado(2).Nome);
            }
        }

        [Fact]
        public void CaracteristicaETipoDeInscricao_ExigidosDoTerceiroNaoDoGrupo()
        {
            using (var tela = new Tela())
            {
                tela.PreencheTerceiro(TipoTerceiro.PrestadorServico);
                tela.C<TipoInscricaoComboBox>("tipoInscricaoComboBox").TipoInscricaoSelecionada = TipoInscricao.Nenhum;
                Assert.Equal(new[] { "É necessário informar o tipo de inscrição", "É necessário informar uma inscrição válida" }, tela.Grava());
                tela.Escolhe("caracteristicaComboBox", TipoTerceiro.Nenhum);
                Assert.Contains("É necessário informar a característica", tela.Grava());

                // As a group, the same form saves with no characteristic and no inscription type,
                // and code 40 is stored as a group record.
                tela.C<RadioButton>("grupoRadioButton").Checked = true;
                Assert.Empty(tela.Grava());
                Assert.IsType<TerceiroGrupo>(tela.LeGravado(40));
            }
        }

        [Fact]
        public void Inscricao_VaziaZeradaEDigitoErrado_DispensadaDoCooperado()
        {
            using (var tela = new Tela())
            {
                tela.PreencheTerceiro(TipoTerceiro.PrestadorServico);
                // An all-zero number gets the same message as an empty one, while the last number
                // is refused as not valid rather than as missing.
                foreach (var caso in new[] { new[] { "", "É necessário informar uma inscrição" }, new[] { "00000000000000", "É necessário informar uma inscrição" },
                    new[] { "11222333000100", "É necessário informar uma inscrição válida" } })
                {
                    tela.Digita("inscricaoMascaraTextBox", caso[0]);
                    Assert.Equal(new[] { caso[1] }, tela.Grava());
                }

                // PreencheTerceiro runs again on the same form to switch to an individual
                // contributor, who, as a cooperative member, saves with no inscription.
                tela.PreencheTerceiro(TipoTerceiro.ContribuinteIndividual);
                tela.Escolhe("tipoContribuinteComboBox", TipoContribuinteIndividual.Cooperativa);
                tela.Digita("inscricaoMascaraTextBox", "");
                Assert.Empty(tela.Grava());
            }
        }

        [Fact]
        public void DataDoCEI_ExigidaNaInscricaoCEI_NaoNoGrupo()
        {
            using (var tela = new Tela())
            {
                tela.PreencheTerceiro(TipoTerceiro.PrestadorServico);
                tela.C<TipoInscricaoComboBox>("tipoInscricaoComboBox").TipoInscricaoSelecionada = TipoInscricao.Cei;
                // With CEI as the type, only the CEI date message remains. The date typed as
                // 01/02/2020 is read back as 1 February, so the day comes first.
                tela.Digita("inscricaoMascaraTextBox", "12345678905");
                Assert.Equal(new[] { "É necessário informar a data do CEI" }, tela.Grava());
                tela.Digita("CEIDataTextBox", "01/02/2020");
                Assert.Empty(tela.Grava());
                Assert.Equal(new System.DateTime(2020, 2, 1), ((PrestadorServico)tela.LeGravado(40)).DataCEI);

                // After the stored record 40 is reopened and switched to a group, an empty CEI
                // date no longer blocks the save.
                tela.Digita("codigoTextBox", "40");
                tela.Digita("CEIDataTextBox", "");
                tela.C<RadioButton>("grupoRadioButton").Checked = true;
                Assert.Empty(tela.Grava());
            }
        }

        [Fact]
        public void Logradouro_ExigidoQuandoHaEndereco()
        {
            using (var tela = new Tela())
            {
                tela.PreencheTerceiro(TipoTerceiro.PrestadorServico);
                // The address typed by PreencheTerceiro is what makes the street type required, so
                // clearing it lets the save go through.
                tela.C<EnumComboBox>("tipoLogradouroComboBox").SelectedEnumValue = TipoLogradouro.Nenhum;
                Assert.Equal(new[] { "É necessário informar o tipo de logradouro" }, tela.Grava());
                tela.Digita("enderecoTextBox", "");
                Assert.Empty(tela.Grava());
            }
        }

        [Fact]
        public void Complemento_ExigidoDoContribuinte_MenosDoCooperado()
        {
            using (var tela = new Tela())
            {
                tela.C<RadioButton>("grupoRadioButton").Checked = true;
                tela.PreencheTerceiro(TipoTerceiro.ContribuinteIndividual);
                // All six extra fields are cleared, and their six messages come back in this fixed
                // order.
                foreach (var campo in new[] { "cargoTextBox", "categoriaSEFIPTextBox", "ocorrenciaTextBox", "rgTextBox", "nascimentoDateTextBox", "transportadorTextBox" })
                    tela.Digita(campo, "");
                Assert.Equal(new[] { "É necessário informar o cargo", "É necessário informar a categoria SEFIP", "É necessário informar a ocorrência",
                    "É necessário informar o RG", "É necessário informar a data de nascimento", "É necessário informar o transportador" }, tela.Grava());

                // As a cooperative member, the SEFIP category, occurrence and RG stop being
                // required, which leaves three messages.
                tela.Escolhe("tipoContribuinteComboBox", TipoContribuinteIndividual.Cooperativa);
                Assert.Equal(new[] { "É necessário informar o cargo", "É necessário informar a data de nascimento", "É necessário informar o transportador" }, tela.Grava());
            }
        }

        [Fact]
        public void FPASEPagamento_ExigidosDeAlimentacaoSeguroEProdutor()
        {
            using (var tela = new Tela())
            {
                tela.PreencheTerceiro(TipoTerceiro.Alimentacao);
                tela.Digita("fpasTextBox", "");
                tela.Digita("pagamentoTextBox", "");
                Assert.Equal(new[] { "É necessário informar o código FPAS", "É necessário informar o código de pagamento" }, tela.Grava());

                // After switching to Transporte and setting the inscription type and number again,
                // the record saves with FPAS and payment code still empty and is stored as
                // Transporte.
                tela.Escolhe("caracteristicaComboBox", TipoTerceiro.Transporte);
                tela.C<TipoInscricaoComboBox>("tipoInscricaoComboBox").TipoInscricaoSelecionada = TipoInscricao.Cnpj;
                tela.Digita("inscricaoMascaraTextBox", Tela.Cnpj);
                Assert.Empty(tela.Grava());
                Assert.IsType<Transporte>(tela.LeGravado(40));
            }
        }
    }
}
