using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using ELDETEC.Helpers;
using ELDETEC.Objetos;

namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Um empregado da empresa (registro de Funcionario.xml). As senhas do portal ficam gravadas como
    /// hash SHA-256 salgado com o Id do empregado.
    /// </summary>
    public class Funcionario
    {
        public Funcionario()
        {
            Telefone = new Telefone();
            Celular = new Telefone();
            ExamesASO = new List<ExameASO>();
            PeriodosAquisitivos = new List<PeriodoAquisitivo>();
        }

        public uint Id { get; set; }
        public uint Codigo { get; set; }
        public string Nome { get; set; }
        public string CPF { get; set; }
        public string Email { get; set; }
        public string PisPasep { get; set; }
        public string CarteiraEstrangeira { get; set; }
        public string EstrangeirosNumeroProcessoMTE { get; set; }
        public string PortNaturNumero { get; set; }
        public uint IdFilial { get; set; }
        public ushort IdCargo { get; set; }
        public uint IdDepartamento { get; set; }
        public uint IdLocalNascimento { get; set; }
        public DateTime DataAdmissao { get; set; }
        /// <summary>MinValue enquanto o empregado não foi demitido.</summary>
        public DateTime DataDemissao { get; set; }
        public DateTime DataNascimento { get; set; }
        public DateTime DataChegadaPais { get; set; }
        public DateTime DataValidadeCarteiraEstrangeira { get; set; }
        public DateTime PortNaturDataNaturalizacao { get; set; }
        public DateTime DataAlteracaoEndereco { get; set; }
        public EstadoCivil EstadoCivil { get; set; }
        public GrauInstrucao GrauInstrucao { get; set; }
        public TipoNacionalidade TipoNacionalidade { get; set; }
        public Sexo Sexo { get; set; }
        public RG RG { get; set; }
        public CarteiraTrabalho CTPS { get; set; }
        public TituloEleitoral TituloEleitoral { get; set; }
        public CarteiraMotorista CNH { get; set; }
        public CertidaoCivil CertidaoCivil { get; set; }
        public RIC RIC { get; set; }
        public Passaporte Passaporte { get; set; }
        public Endereco Endereco { get; set; }
        public Telefone Telefone { get; set; }
        public Telefone Celular { get; set; }

        /// <summary>Tipo do contrato de trabalho (texto).</summary>
        public string TipoContrato { get; set; }

        /// <summary>Dias do contrato por prazo determinado, contados da admissão; 0 quando não há prazo.</summary>
        public int DiasContrato { get; set; }

        public List<ExameASO> ExamesASO { get; set; }

        public List<PeriodoAquisitivo> PeriodosAquisitivos { get; set; }

        /// <summary>Hash da senha do portal.</summary>
        public string Senha { get; set; }

        /// <summary>Hash da senha da área restrita; vazio enquanto não cadastrada.</summary>
        public string SenhaRestrita { get; set; }

        /// <summary>A empresa de onde o registro foi lido.</summary>
        [XmlIgnore]
        public AbreEmpresaResult Empresa { get; set; }

        [XmlIgnore]
        public bool TemRestrictPassword
        {
            get { return !string.IsNullOrEmpty(SenhaRestrita); }
        }

        public bool ValidatePassword(string senha)
        {
            return !string.IsNullOrEmpty(Senha) && Senha == Hash(senha);
        }

        public void SetNewPassword(string senha)
        {
            Senha = Hash(senha);
        }

        public bool ValidateRestrictPassword(string senha)
        {
            return TemRestrictPassword && SenhaRestrita == Hash(senha);
        }

        public void SetNewRestrictPassword(string senha)
        {
            SenhaRestrita = Hash(senha);
        }

        /// <summary>
        /// As informações do empregado próprias do módulo (Funcionario&lt;Modulo&gt;InformacaoAdicional,
        /// gravadas pelo módulo na pasta da empresa), ou null quando não há.
        /// </summary>
        public FuncionarioInformacaoAdicional GetInformacaoAdicional(Modulo modulo)
        {
            var tipo = Type.GetType(string.Format("ELDETEC.Radar.{0}.Objetos.Funcionario{0}InformacaoAdicional, ELDETEC.Radar.{0}.Objetos", modulo));
            if (tipo == null || Empresa == null)
                return null;

            var lista = (IEnumerable)ArquivoXmlHelper.Le(Empresa.GetArquivo(tipo.Name + ".xml"), typeof(List<>).MakeGenericType(tipo));
            return lista == null ? null : lista.Cast<FuncionarioInformacaoAdicional>().FirstOrDefault(x => x.IdFuncionario == Id);
        }

        private string Hash(string senha)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(Id + ":" + senha)));
        }
    }
}
