/*
 * Imports text files into PagtoTerceiro records through the Importacao classes and checks both the
 * ImportacaoResult and the records saved. xUnit creates a new instance for each test, so the field
 * initializer gives every test its own company with four third parties: 12 individual, 5 rural
 * producer, 7 cooperative and 8 medical cooperative. Dispose deletes that company again. The
 * Empresa collection makes its tests run one after another. That matters because the registry key
 * and the environment variable set by EmpresaTemporaria are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using ELDETEC.Importacao;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Importacao;
using Xunit;

namespace FPPag.Tests
{
    [Collection("Empresa")]
    public class ImportacaoTests : IDisposable
    {
        const string Pagto = "ELDETEC.Radar.Folha.Objetos.PagtoTerceiro, ELDETEC.Radar.Folha.Objetos";
        const string PagtoCooperativa = "ELDETEC.Radar.Folha.Objetos.PagtoTerceiroCooperativa, ELDETEC.Radar.Folha.Objetos";
        const string Biz = "ELDETEC.Radar.Folha.Biz.PagtoTerceiroBiz, ELDETEC.Radar.Folha.Biz";

        /// <summary>
        /// These are the field ids that a format may choose, each mapped to a property path of the
        /// payment. Every test picks its columns from these by id.
        /// </summary>
        static readonly CampoDisponivelReflection[] Campos =
        {
            new CampoDisponivelReflection(3, "IdTerceiro"),
            new CampoDisponivelReflection(8, "Valor"),
            new CampoDisponivelReflection(9, "INSSBase.Vlr"),
            new CampoDisponivelReflection(30, "ValorMateriaisEquipamentos"),
            new CampoDisponivelReflection(31, "ValorServicos"),
            new CampoDisponivelReflection(32, "ValorDeducoes")
        };

        readonly AbreEmpresaResult empresa = EmpresaTemporaria.Abre(
            new ContribuinteIndividual { Id = 12, Classificacao = "1", Nome = "João" },
            new ProdutorRural { Id = 5, Classificacao = "2", Nome = "Fazenda" },
            new CooperativaTrabalho { Id = 7, Classificacao = "3", Nome = "Unida", ValorBrutoConsiderar = 0.15M },
            new CooperativaTrabalhoMedico { Id = 8, Classificacao = "4", Nome = "Médica", ValorBrutoConsiderar = 0.2M });

        /// <summary>
        /// The campos string gives the column order by field id. For example, "3;8" with the line
        /// "12;1.500,00" yields IdTerceiro 12 and Valor 1500.00, read in Brazilian number format.
        /// Each line becomes one line of the temporary file that is imported.
        /// </summary>
        static ResultadoImportacao Importa(RadarImportacaoReflection importacao, string campos, params string[] linhas)
        {
            var formato = new FormatoImportacao();
            formato.Campos.AddRange(campos.Split(';').Select(c => new CampoEscolhido(int.Parse(c))));
            importacao.FormatoAtual = formato;
            string arquivo = Path.GetTempFileName();
            File.WriteAllLines(arquivo, linhas);
            return importacao.Importa(arquivo);
        }

        public void Dispose()
        {
            // Removes the folder two levels above the company's folder, along with everything
            // under it.
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(empresa.Diretorio)), true);
        }

        /// <summary>
        /// The assertions that index into this array take Busca's order to be the order of import.
        /// </summary>
        PagtoTerceiro[] Gravados()
        {
            return new PagtoTerceiroBiz(empresa).Busca().ToArray();
        }

        [Fact]
        public void ContribuinteIndividual_GravaOContribuinteERejeitaOutroTipo()
        {
            var r = Importa(new ImportacaoContribuinteIndividual(Campos, Pagto, Biz), "3;8", "12;1.500,00", "5;100,00", "99;1,00");

            Assert.Equal(3, r.LinhasLidas);
            Assert.Equal(1, r.Gravados);
            Assert.Equal(new[] { "Linha 2: Terceiro importado não se trata de um Contribuinte Individual",
                                 "Linha 3: Terceiro importado não se trata de um Contribuinte Individual" }, r.Erros);
            var pagto = Assert.Single(Gravados());
            Assert.Equal(12, pagto.IdTerceiro);
            Assert.Equal(1500.00M, pagto.Valor);
        }

        [Fact]
        public void ProdutorRural_GravaOProdutorERejeitaOutroTipo()
        {
            var r = Importa(new ImportacaoProdutorRural(Campos, Pagto, Biz), "3;8", "12;10,00", "5;2.300,50");

            Assert.Equal(new[] { "Linha 1: Terceiro importado não se trata de um Produtor Rural" }, r.Erros);
            var pagto = Assert.Single(Gravados());
            Assert.Equal(5, pagto.IdTerceiro);
            Assert.Equal(2300.50M, pagto.Valor);
        }

        [Fact]
        public void CooperativaTrabalho_GravaACooperativaERejeitaOutroTipo()
        {
            var r = Importa(new ImportacaoCooperativaTrabalho(Campos, PagtoCooperativa, Biz), "3;8", "7;1000,00", "12;10,00");

            Assert.Equal(new[] { "Linha 2: Terceiro importado não se trata de uma Cooperativa de Trabalho" }, r.Erros);
            var pagto = Assert.IsType<PagtoTerceiroCooperativa>(Assert.Single(Gravados()));
            Assert.Equal(7, pagto.IdTerceiro);
            Assert.Equal(1000.00M, pagto.Valor);
        }

        [Fact]
        public void BaseINSS_CalculadaSemOCampo9_ImportadaComEle()
        {
            // Without field 9 the base is derived from the cooperative's ValorBrutoConsiderar:
            // 1000.00 × 0.15 = 150.00. With field 9 the imported 400.00 is kept as given.
            Importa(new ImportacaoCooperativaTrabalho(Campos, PagtoCooperativa, Biz), "3;8", "7;1000,00");
            Importa(new ImportacaoCooperativaTrabalho(Campos, PagtoCooperativa, Biz), "3;8;9", "7;1000,00;400,00");

            Assert.Equal(new[] { 150.00M, 400.00M }, Gravados().Select(p => p.INSSBase.Vlr));
        }

        [Fact]
        public void BaseINSS_CampoDoValorAntesDoTerceiro_NaoUsaACooperativaDaLinhaAnterior()
        {
            // Here the value column comes before the third-party column. Neither line may take the
            // previous line's cooperative for the base, so both bases stay 0.
            Importa(new ImportacaoCooperativaTrabalho(Campos, PagtoCooperativa, Biz), "8;3", "1000,00;7", "1000,00;8");

            Assert.Equal(new[] { 0M, 0M }, Gravados().Select(p => p.INSSBase.Vlr));
        }

        [Fact]
        public void CooperativaMedica_ZeraOsCampos30a32_AsOutrasMantem()
        {
            // Third party 8 is the medical cooperative, so its fields 30 to 32 are zeroed.
            // Cooperative 7 keeps 200, 300 and 50.
            var r = Importa(new ImportacaoCooperativaTrabalho(Campos, PagtoCooperativa, Biz), "3;8;30;31;32",
                "8;1000,00;200,00;300,00;50,00", "7;1000,00;200,00;300,00;50,00");

            Assert.Equal(2, r.Gravados);
            var pagtos = Gravados().Cast<PagtoTerceiroCooperativa>().ToArray();
            Assert.Equal(new[] { 0M, 0M, 0M }, new[] { pagtos[0].ValorMateriaisEquipamentos, pagtos[0].ValorServicos, pagtos[0].ValorDeducoes });
            Assert.Equal(new[] { 200M, 300M, 50M }, new[] { pagtos[1].ValorMateriaisEquipamentos, pagtos[1].ValorServicos, pagtos[1].ValorDeducoes });
        }

        [Fact]
        public void LinhaComValorInvalido_RejeitadaEAsOutrasGravadas()
        {
            var r = Importa(new ImportacaoContribuinteIndividual(Campos, Pagto, Biz), "3;8", "12;abc", "", "12;20,00");

            Assert.Equal(2, r.LinhasLidas);
            Assert.Equal(1, r.Gravados);
            Assert.StartsWith("Linha 1: ", Assert.Single(r.Erros));
            Assert.Equal(20.00M, Assert.Single(Gravados()).Valor);
        }
    }
}
