/*
 * Exercises the third-party registration screen through Tela. Each test opens a fresh Tela over
 * the same seed records: groups Prestadores (1) and Serviços (2), and parties ACME Ltda (3) and
 * Beta (4). It covers company choice at startup, adding and editing records and groups, and lookup
 * by code or classification. It also checks how the chosen characteristic reshapes tabs, panels
 * and the inscription field. Results are checked through LeGravado and through what the tree, grid
 * and editor show afterwards.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Folha.Windows;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Windows;
using Xunit;

namespace FPTerc.Tests
{
    /// <summary>
    /// Shares the Tela collection with NavegacaoTests, so xUnit runs the screen tests one after
    /// another.
    /// </summary>
    [Collection("Tela")]
    public class CadastroTests
    {
        [Fact]
        public void Inicio_AbreAPrimeiraEmpresaOuADada_RecusaOutra()
        {
            using (var tela = new Tela())
            {
                // A known name comes back as is; an unknown one raises ArgumentException naming
                // it.
                Assert.Equal("TESTE", Program.EscolheEmpresa(new[] { "TESTE" }));
                var ex = Assert.Throws<ArgumentException>(() => Program.EscolheEmpresa(new[] { "NAOEXISTE" }));
                Assert.Equal("Empresa não encontrada: NAOEXISTE", ex.Message);

                Assert.Equal("Terceiros", tela.C<TreeView>("treeView").Nodes[0].Text);
                // Four grid rows, one for each seed record.
                Assert.Equal(4, tela.C<DataGridView>("wkGrid").Rows.Count);
                // A freshly opened screen starts in insertion mode for a PrestadorServico.
                Assert.True(tela.Editor.EmInclusao);
                Assert.Equal(typeof(PrestadorServico), tela.Editor.RegistroType);
            }
        }

        [Theory]
        [InlineData(TipoTerceiro.PrestadorServico, typeof(PrestadorServico))]
        [InlineData(TipoTerceiro.Alimentacao, typeof(Alimentacao))]
        [InlineData(TipoTerceiro.ContribuinteIndividual, typeof(ContribuinteIndividual))]
        [InlineData(TipoTerceiro.PlanoSaude, typeof(PlanoSaude))]
        [InlineData(TipoTerceiro.Seguro, typeof(Seguro))]
        [InlineData(TipoTerceiro.Transporte, typeof(Transporte))]
        [InlineData(TipoTerceiro.CooperativaTrabalho, typeof(CooperativaTrabalho))]
        [InlineData(TipoTerceiro.CooperativaTrabalhoMedico, typeof(CooperativaTrabalhoMedico))]
        [InlineData(TipoTerceiro.CooperativaTrabalhoOdontologica, typeof(CooperativaTrabalhoOdontologica))]
        [InlineData(TipoTerceiro.ProdutorRural, typeof(ProdutorRural))]
        [InlineData(TipoTerceiro.InformacoesEstagio, typeof(InformacoesEstagio))]
        [InlineData(TipoTerceiro.RecursosPatrocinio, typeof(RecursosPatrocinio))]
        public void IncluiTerceiro_GravaComoOTipoEscolhido(TipoTerceiro tipo, Type classe)
        {
            using (var tela = new Tela())
            {
                // The new party of the given kind is read back under code 40.
                tela.PreencheTerceiro(tipo);

                // Grava returns the validation messages, empty when the save goes through.
                Assert.Empty(tela.Grava());
                TerceiroBase gravado = tela.LeGravado(40);
                Assert.IsType(classe, gravado);
                // Saved with classification 1.01.040. In the tree it sits under the root's first
                // child, then under 1.01 - Serviços.
                Assert.Equal("1.01.040", gravado.Classificacao);
                Assert.Equal("Novo " + tipo, gravado.Nome);
                Assert.Contains(tela.C<TreeView>("treeView").Nodes[0].Nodes[0].Nodes[0].Nodes.Cast<TreeNode>(), n => n.Text == "1.01.040 - Novo " + tipo);
                // The grid grows from four rows to five, and the editor is cleared back to
                // insertion for the next entry.
                Assert.Equal(5, tela.C<DataGridView>("wkGrid").Rows.Count);
                Assert.True(tela.Editor.EmInclusao);
                Assert.Equal("", tela.C<TextBox>("nomeTextBox").Text);
            }
        }

        [Fact]
        public void IncluiGrupo_GravaUmGrupoQueRecebeFilhos()
        {
            using (var tela = new Tela())
            {
                // Choosing Grupo hides the panel holding the party's own fields.
                tela.C<RadioButton>("grupoRadioButton").Checked = true;
                Assert.False(tela.C<Panel>("terceiroPanel").Visible);
                // A group needs only code, classification and name; code 20 with classification 2
                // is saved as a TerceiroGrupo.
                tela.Digita("novoCodigoTextBox", "20");
                tela.Digita("classificacaoTextBox", "2");
                tela.Digita("nomeTextBox", "Benefícios");
                Assert.Empty(tela.Grava());
                Assert.IsType<TerceiroGrupo>(tela.LeGravado(20));

                tela.C<RadioButton>("grupoRadioButton").Checked = true;
                tela.Digita("novoCodigoTextBox", "21");
                tela.Digita("nomeTextBox", "Refeição");
                // Text is set directly and the box keeps focus. The test therefore expects the
                // Gravar click itself to turn "2.1" into "2.01" before saving.
                var classificacao = tela.C<ClassificacaoTextBox>("classificacaoTextBox");
                classificacao.Text = "2.1";
                Assert.True(classificacao.Focus());
                tela.C<ToolStripButton>("gravarToolStripButton").PerformClick();
                Assert.Equal("2.01", tela.LeGravado(21).Classificacao);
                // The new group 2 sits at the first level beside the seed group, with Refeição as
                // its child.
                Assert.Contains(tela.C<TreeView>("treeView").Nodes[0].Nodes.Cast<TreeNode>(), n => n.Text == "2 - Benefícios" && n.Nodes[0].Text == "2.01 - Refeição");
            }
        }

        [Fact]
        public void CodigoExistente_CarregaORegistroParaEdicao()
        {
            using (var tela = new Tela())
            {
                // An unknown code keeps the screen in insertion mode. An existing one loads its
                // record's name, characteristic and inscription.
                tela.Digita("codigoTextBox", "70000");
                Assert.True(tela.Editor.EmInclusao);

                tela.Digita("codigoTextBox", "3");
                Assert.False(tela.Editor.EmInclusao);
                Assert.Equal("ACME Ltda", tela.C<TextBox>("nomeTextBox").Text);
                Assert.Equal(TipoTerceiro.PrestadorServico, tela.C<TipoTerceiroComboBox>("caracteristicaComboBox").TipoTerceiroSelecionado);
                Assert.Equal(Tela.Cnpj, tela.C<InscricaoMascaraTextBox>("inscricaoMascaraTextBox").Text);
            }
        }

        [Fact]
        public void ClassificacaoExistente_NormalizadaECarregada()
        {
            using (var tela = new Tela())
            {
                // Each level is padded to its width, so "1.1" becomes "1.01". That is group
                // Serviços, which loads with the group option checked.
                tela.Digita("classificacaoTextBox", "1.1");
                Assert.Equal("1.01", tela.C<TextBox>("classificacaoTextBox").Text);
                Assert.False(tela.Editor.EmInclusao);
                Assert.Equal("Serviços", tela.C<TextBox>("nomeTextBox").Text);
                Assert.True(tela.C<RadioButton>("grupoRadioButton").Checked);
            }
        }

        [Fact]
        public void EditaEMudaOCodigo_GravaNoNovoEApagaOAntigo()
        {
            using (var tela = new Tela())
            {
                tela.Digita("codigoTextBox", "3");
                tela.Digita("nomeTextBox", "ACME S/A");
                tela.Digita("novoCodigoTextBox", "4");
                // Code 4 already belongs to Beta, so moving ACME there is refused with this
                // message.
                Assert.Contains("Este código já existe.", tela.Grava());

                // With the free code 30, the record is saved under 30 and code 3 is removed,
                // keeping its classification 1.01.001.
                tela.Digita("novoCodigoTextBox", "30");
                Assert.Empty(tela.Grava());
                Assert.Null(tela.LeGravado(3));
                Assert.Equal("ACME S/A", tela.LeGravado(30).Nome);
                Assert.Equal("1.01.001", tela.LeGravado(30).Classificacao);
            }
        }

        /// <summary>
        /// Columns: characteristic; caption of the values tab, or null when the tab is absent;
        /// whether the complement and dependents tabs and the contributor panel show; whether the
        /// provider panel shows; the inscription type; whether that type can be changed; and the
        /// extra-fields process. For example, Alimentacao shows a Valores tab and the provider
        /// panel, fixes the inscription to Cnpj, and uses EFPTerceiroAlimentacao.
        /// </summary>
        [Theory]
        [InlineData(TipoTerceiro.Nenhum, null, false, false, TipoInscricao.Nenhum, true, ProcessoIEx.EFPGrupoTerceiro)]
        [InlineData(TipoTerceiro.PrestadorServico, null, false, true, TipoInscricao.Nenhum, true, ProcessoIEx.EFPGrupoTerceiro)]
        [InlineData(TipoTerceiro.Alimentacao, "Valores", false, true, TipoInscricao.Cnpj, false, ProcessoIEx.EFPTerceiroAlimentacao)]
        [InlineData(TipoTerceiro.ContribuinteIndividual, null, true, false, TipoInscricao.Cpf, false, ProcessoIEx.EFPTerceiroAutonomo)]
        [InlineData(TipoTerceiro.PlanoSaude, "Complementos", false, true, TipoInscricao.Cnpj, false, ProcessoIEx.EFPTerceiroPlanoSaude)]
        [InlineData(TipoTerceiro.Seguro, "Valores", false, true, TipoInscricao.Cnpj, false, ProcessoIEx.EFPTerceiroSeguro)]
        [InlineData(TipoTerceiro.Transporte, null, false, true, TipoInscricao.Nenhum, true, ProcessoIEx.EFPTerceiroTransporte)]
        [InlineData(TipoTerceiro.CooperativaTrabalhoMedico, null, false, true, TipoInscricao.Cnpj, false, ProcessoIEx.EFPGrupoTerceiro)]
        [InlineData(TipoTerceiro.ProdutorRural, null, false, true, TipoInscricao.Nenhum, true, ProcessoIEx.EFPGrupoTerceiro)]
        [InlineData(TipoTerceiro.InformacoesEstagio, null, false, true, TipoInscricao.Cnpj, false, ProcessoIEx.EFPGrupoTerceiro)]
        [InlineData(TipoTerceiro.RecursosPatrocinio, null, false, true, TipoInscricao.Cnpj, false, ProcessoIEx.EFPGrupoTerceiro)]
        public void Caracteristica_DefineAbasPaineisEInscricao(TipoTerceiro tipo, string abaValores, bool complemento, bool prestador,
            TipoInscricao inscricao, bool inscricaoLivre, ProcessoIEx processo)
        {
            using (var tela = new Tela())
            {
                tela.Escolhe("caracteristicaComboBox", tipo);

                var abas = tela.C<TabControl>("tabControl").TabPages;
                Assert.Equal(abaValores != null, abas.Contains(tela.C<TabPage>("valorTabPage")));
                if (abaValores != null)
                    Assert.Equal(abaValores, tela.C<TabPage>("valorTabPage").Text);
                Assert.Equal(complemento, abas.Contains(tela.C<TabPage>("complementoTabPage")) && abas.Contains(tela.C<TabPage>("dependentesTabPage")));
                Assert.Equal(complemento, tela.C<Panel>("contribuintePanel").Visible);
                Assert.Equal(prestador, tela.C<Panel>("prestadorPanel").Visible);
                Assert.Equal(inscricao, tela.C<TipoInscricaoComboBox>("tipoInscricaoComboBox").TipoInscricaoSelecionada);
                Assert.Equal(inscricaoLivre, tela.C<TipoInscricaoComboBox>("tipoInscricaoComboBox").Enabled);
                Assert.Equal(processo, tela.Form.CamposExtra.Processo);

                // InformacoesEstagio shows its own panel with the institution option checked. Both
                // it and RecursosPatrocinio disable fpasTextBox and contaTextBox.
                bool estagio = tipo == TipoTerceiro.InformacoesEstagio;
                bool somenteContato = estagio || tipo == TipoTerceiro.RecursosPatrocinio;
                Assert.Equal(estagio, tela.C<Panel>("estagioPanel").Visible);
                Assert.Equal(estagio, tela.C<RadioButton>("instituicaoEnsinoRadioButton").Checked);
                Assert.Equal(!somenteContato, tela.C<TextBox>("fpasTextBox").Enabled);
                Assert.Equal(!somenteContato, tela.C<ContaTextBox>("contaTextBox").Enabled);
            }
        }
    }
}
