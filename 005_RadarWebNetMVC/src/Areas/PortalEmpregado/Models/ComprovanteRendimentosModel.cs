/*
 * Holds one year's income statement for an employee. BuscarComprovante receives it from
 * FolhaHelper and passes it to the "Comprovante" partial view. It gathers the payer and
 * beneficiary, taxable amounts and deductions, exempt income, amounts taxed only at source,
 * accumulated income and complementary information lines. It ends with the responsible person and
 * date.
 */
using System;
using System.Collections.Generic;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Models
{
    public class ComprovanteRendimentosModel
    {
        public string NomeEmpresa { get; set; }

        public string CnpjCpfPagadora { get; set; }

        /// <summary>
        /// The base year is kept as a number, unlike the four-character string the controller
        /// receives.
        /// </summary>
        public ushort AnoBase { get; set; }

        public string CpfBeneficiario { get; set; }

        public string NomeBeneficiario { get; set; }

        public string NaturezaRendimento { get; set; }

        public decimal TotalRendimentos { get; set; }

        public decimal ContribuicaoPrevidencialOficial { get; set; }

        public decimal ContribuicaoPrevidenciaPrivadaFAPI { get; set; }

        public decimal PensaoAlimenticia { get; set; }

        public decimal ImpostoRendaRetido { get; set; }

        public decimal ParcelaIsentaProventosAposentadoria { get; set; }

        public decimal DiariasEAjudaDeCusto { get; set; }

        public decimal PensaoProventosAposentadoriaReformaAcidente { get; set; }

        public decimal LucroDividendoApurado1996 { get; set; }

        public decimal ValoresPagosTitularSocioOuPequenoPorte { get; set; }

        public decimal IndenizacoesRescisaoContratoTrabalho { get; set; }

        public decimal OutrosRendimentosIsentos { get; set; }

        public decimal DecimoTerceiroSalario { get; set; }

        public decimal ImpostoSobreRendaRetido13Salario { get; set; }

        public decimal OutrosRendimentosSujeitosATributacao { get; set; }

        public string NumeroProcessoLei7713 { get; set; }

        public string NaturezaRendimentoLei7713 { get; set; }

        /// <summary>
        /// The month count is kept as text, not as a number.
        /// </summary>
        public string QuantidadeMeses { get; set; }

        public decimal TotalRendimentosTributaveisAcumulados { get; set; }

        public decimal ExclusaoDespesasAcaoJudicial { get; set; }

        public decimal DeducaoContribuicaoPrevidenciaria { get; set; }

        public decimal DeducaoPensaoAlimenticia { get; set; }

        public decimal ImpostoRendaRetidoAcumulado { get; set; }

        public decimal RendimentosIsentosPensaoAcumulado { get; set; }

        /// <summary>
        /// These are free description/value pairs shown as extra lines; the statement may have any
        /// number of them.
        /// </summary>
        public IEnumerable<InformacaoComplementar> InformacoesComplementares { get; set; }

        /// <summary>
        /// The name and date of the person responsible for the information appear at the end of the
        /// statement.
        /// </summary>
        public string NomeResponsavel { get; set; }

        public DateTime DataResponsavel { get; set; }

        public string Mensagem { get; set; }
    }

    /// <summary>
    /// One complementary line: a label and its amount.
    /// </summary>
    public class InformacaoComplementar
    {
        public string Descricao { get; set; }

        public decimal Valor { get; set; }
    }
}
