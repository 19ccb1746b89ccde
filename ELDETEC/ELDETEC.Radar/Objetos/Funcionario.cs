using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Um empregado da empresa (Funcionarios.xml da pasta da empresa).
    /// </summary>
    public class Funcionario
    {
        public Funcionario()
        {
            ExamesASO = new List<ExameASO>();
            PeriodosAquisitivos = new List<PeriodoAquisitivo>();
        }

        public uint Id { get; set; }

        public string Nome { get; set; }

        public string Email { get; set; }

        public uint IdCargo { get; set; }

        public DateTime DataAdmissao { get; set; }

        /// <summary>
        /// MinValue enquanto o empregado não foi demitido.
        /// </summary>
        public DateTime DataDemissao { get; set; }

        /// <summary>
        /// Tipo do contrato de trabalho (texto).
        /// </summary>
        public string TipoContrato { get; set; }

        /// <summary>
        /// Dias do contrato por prazo determinado, contados da admissão; 0 quando não há prazo.
        /// </summary>
        public int DiasContrato { get; set; }

        public List<ExameASO> ExamesASO { get; set; }

        public List<PeriodoAquisitivo> PeriodosAquisitivos { get; set; }

        /// <summary>
        /// A empresa de que o empregado foi lido (FuncionarioBiz).
        /// </summary>
        [XmlIgnore]
        public AbreEmpresaResult Empresa { get; set; }

        /// <summary>
        /// As informações do empregado próprias do módulo: a classe
        /// ELDETEC.Radar.&lt;Modulo&gt;.Objetos.Funcionario&lt;Modulo&gt;InformacaoAdicional do assembly do módulo,
        /// ou null quando o módulo não tem uma.
        /// </summary>
        public FuncionarioInformacaoAdicional GetInformacaoAdicional(Modulo modulo)
        {
            var tipo = Type.GetType(string.Format("ELDETEC.Radar.{0}.Objetos.Funcionario{0}InformacaoAdicional, ELDETEC.Radar.{0}.Objetos", modulo));
            return tipo == null ? null : (FuncionarioInformacaoAdicional)Activator.CreateInstance(tipo, this);
        }
    }
}
