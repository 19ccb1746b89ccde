/*
 * Plain data for one dependent of an employee: identity, family details, birth-certificate
 * registry data, and flags for income-tax and family-allowance eligibility.
 */
using System;
using ELDETEC.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Dependente de um empregado (em FuncionarioFolhaInformacaoAdicional.Dependentes).
    /// </summary>
    public class Dependente
    {
        public string Nome { get; set; }
        public DateTime DataNascimento { get; set; }
        public Parentesco Parentesco { get; set; }
        /// <summary>
        /// Uses the ELDETEC.Objetos Sexo enum, whose Description gives display text.
        /// </summary>
        public Sexo Sexo { get; set; }
        public uint IdMunicipio { get; set; }
        public EstadoCivil EstadoCivil { get; set; }
        public GrauInstrucao TipoGrauInstrucao { get; set; }
        public string NomeCartorio { get; set; }
        public string CertidaoNascimento { get; set; }
        public string NumeroLivro { get; set; }
        /// <summary>
        /// DateTime is not nullable, so an unset delivery date, like an unset birth date, stays
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DataEntregaCertidao { get; set; }
        public string MatriculaNascimento { get; set; }

        /// <summary>Dependente para o imposto de renda.</summary>
        public bool DependenteIR { get; set; }

        /// <summary>Dependente para o salário-família.</summary>
        public bool SalarioFamilia { get; set; }
    }
}
