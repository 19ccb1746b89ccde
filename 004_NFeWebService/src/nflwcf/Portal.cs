// Clients of the suite's own portal services (storage and billing; their generated proxies are not in the
// repository). Data classes carry the XML text; results are the codes that Module1.ObterDescricaoResultado names.
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace nflwcf.FenriVio
{
    /// <summary>
    /// Result codes of the storage service; the explicit numbers keep each code fixed when it is
    /// cast to or from an int.
    /// </summary>
    public enum ResultadoGuardaNFe { Erro = 0, Ok = 1, LoginInvalido = 2, XmlInvalido = 3, JaRecebido = 4, NotaOriginalInexistente = 5, ErroBancoDados = 6, ErroGravarArquivo = 7, AmbienteInvalido = 8, LoginInvalidoCNPJ = 9 }

    /// <summary>
    /// Base data class holding one XML text; the subclasses below add no members and only give each
    /// operation its own contract type.
    /// </summary>
    [DataContract] public class DadosXml { [DataMember] public string Xml { get; set; } }
    [DataContract] public class DadosXmlNFe : DadosXml { }
    [DataContract] public class DadosXmlCancelamento : DadosXml { }
    [DataContract] public class DadosEvento : DadosXml { }
    [DataContract] public class DadosInutilizacao : DadosXml { }
    [DataContract] public class DadosRelatorioAuditoria : DadosXml { }
    /// <summary>
    /// The audit report comes back as XML text in the inherited Xml property.
    /// </summary>
    [DataContract] public class ResultadoRelatorioAuditoria : DadosXml { }
    /// <summary>
    /// Credentials sent to ValidaLogin; the answer comes back in DadosValidacaoSaida.Xml.
    /// </summary>
    [DataContract] public class DadosValidacaoEntrada { [DataMember] public string Usuario { get; set; } [DataMember] public string Senha { get; set; } }
    [DataContract] public class DadosValidacaoSaida { [DataMember] public string Xml { get; set; } }

    /// <summary>
    /// GuardaNFe and GuardaCancelamento take user name and password as separate arguments, while
    /// the event, inutilização and report operations carry everything inside their data object.
    /// </summary>
    [ServiceContract]
    public interface IReceptor
    {
        [OperationContract] ResultadoGuardaNFe GuardaNFe(string username, string password, DadosXmlNFe nfe);
        [OperationContract] ResultadoGuardaNFe GuardaCancelamento(string username, string password, DadosXmlCancelamento nfeCancelamento);
        [OperationContract] ResultadoGuardaNFe GuardaEvento(DadosEvento dadosEvento);
        [OperationContract] ResultadoGuardaNFe GuardaInutilizacao(DadosInutilizacao dadosInutilizacao);
        [OperationContract] ResultadoRelatorioAuditoria RelatorioAuditoriaNFe(DadosRelatorioAuditoria dados);
        /// <summary>
        /// Takes the same request as RelatorioAuditoriaNFe plus an integer part index, and each
        /// call returns one ResultadoRelatorioAuditoria.
        /// </summary>
        [OperationContract] ResultadoRelatorioAuditoria RelatorioAuditoriaNFePart(DadosRelatorioAuditoria dados, int iPart);
        /// <summary>
        /// saida is passed by ref, so the caller's object goes out with the request and is replaced
        /// by the one in the reply.
        /// </summary>
        [OperationContract] ResultadoGuardaNFe ValidaLogin(DadosValidacaoEntrada entrada, ref DadosValidacaoSaida saida);
    }

    /// <summary>
    /// Forwards each call unchanged to the channel built from the binding and address given to the
    /// constructor. Faults and communication errors reach the caller as the channel throws them,
    /// and as a ClientBase it needs closing or aborting after use.
    /// </summary>
    public class ReceptorClient : ClientBase<IReceptor>, IReceptor
    {
        public ReceptorClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public ResultadoGuardaNFe GuardaNFe(string username, string password, DadosXmlNFe nfe) => Channel.GuardaNFe(username, password, nfe);
        public ResultadoGuardaNFe GuardaCancelamento(string username, string password, DadosXmlCancelamento nfeCancelamento) => Channel.GuardaCancelamento(username, password, nfeCancelamento);
        public ResultadoGuardaNFe GuardaEvento(DadosEvento dadosEvento) => Channel.GuardaEvento(dadosEvento);
        public ResultadoGuardaNFe GuardaInutilizacao(DadosInutilizacao dadosInutilizacao) => Channel.GuardaInutilizacao(dadosInutilizacao);
        public ResultadoRelatorioAuditoria RelatorioAuditoriaNFe(DadosRelatorioAuditoria dados) => Channel.RelatorioAuditoriaNFe(dados);
        public ResultadoRelatorioAuditoria RelatorioAuditoriaNFePart(DadosRelatorioAuditoria dados, int iPart) => Channel.RelatorioAuditoriaNFePart(dados, iPart);
        public ResultadoGuardaNFe ValidaLogin(DadosValidacaoEntrada entrada, ref DadosValidacaoSaida saida) => Channel.ValidaLogin(entrada, ref saida);
    }
}

namespace nflwcf.WKPortal
{
    /// <summary>
    /// Same names and numbers as FenriVio.ResultadoGuardaNFe, but a separate type; a value moves
    /// between the two only by cast or by name.
    /// </summary>
    public enum ResultadoGuardaNFe { Erro = 0, Ok = 1, LoginInvalido = 2, XmlInvalido = 3, JaRecebido = 4, NotaOriginalInexistente = 5, ErroBancoDados = 6, ErroGravarArquivo = 7, AmbienteInvalido = 8, LoginInvalidoCNPJ = 9 }
}

namespace nflwcf.WKPortalFaturamento
{
    /// <summary>
    /// The billing call reports only failure or success.
    /// </summary>
    public enum ResultadoGuardaUtilizacaoNFe { Erro = 0, Ok = 1 }
    /// <summary>
    /// Unlike the other data classes, this one sets its XML namespace explicitly instead of taking
    /// the default based on the CLR namespace, so the reply's elements must use that namespace to
    /// be read.
    /// </summary>
    [DataContract(Namespace = "http://tempuri.org/")] public class StatusBloqueioNFe { [DataMember] public bool Bloqueado { get; set; } [DataMember] public string Mensagem { get; set; } }
    [DataContract] public class DadosUtilizacaoNFe { [DataMember] public string Xml { get; set; } }
    [DataContract] public class ParametrosBloqueioNFe { [DataMember] public string Xml { get; set; } }

    /// <summary>
    /// One operation sends XML text and gets Erro or Ok; the other sends parameter XML and gets a
    /// Bloqueado flag with a message.
    /// </summary>
    [ServiceContract]
    public interface IFaturamento
    {
        [OperationContract] ResultadoGuardaUtilizacaoNFe GuardaUtilizacaoNFe(DadosUtilizacaoNFe dadosNFe);
        [OperationContract] StatusBloqueioNFe GetStatusBloqueioNFe(ParametrosBloqueioNFe dadosNFe);
    }

    /// <summary>
    /// Same pass-through pattern as ReceptorClient, over IFaturamento.
    /// </summary>
    public class FaturamentoClient : ClientBase<IFaturamento>, IFaturamento
    {
        public FaturamentoClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public ResultadoGuardaUtilizacaoNFe GuardaUtilizacaoNFe(DadosUtilizacaoNFe dadosNFe) => Channel.GuardaUtilizacaoNFe(dadosNFe);
        public StatusBloqueioNFe GetStatusBloqueioNFe(ParametrosBloqueioNFe dadosNFe) => Channel.GetStatusBloqueioNFe(dadosNFe);
    }
}
