using System;

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Dependente de um empregado (Dependentes.xml da empresa).
    /// </summary>
    public class Dependente
    {
        public uint IdFuncionario { get; set; }

        public string Nome { get; set; }

        public DateTime DataNascimento { get; set; }

        public Parentesco Parentesco { get; set; }

        /// <summary>
        /// Dependente para o imposto de renda.
        /// </summary>
        public bool DependenteIR { get; set; }

        /// <summary>
        /// Dependente para o salário-família.
        /// </summary>
        public bool SalarioFamilia { get; set; }
    }
}
