// The cities' asmx proxies that the connection code names (their generated code is not in the
// repository): one SOAP 1.1 document/literal family per city system, string in and string out.
using System.Web.Services;
using System.Web.Services.Protocols;

namespace NFSeWebService
{
    /// <summary>Cities whose service is "Servicos" (RecepcionarLoteRps, ConsultarLoteRps, ...).</summary>
    public abstract class ServicosNFSe : SoapHttpClientProtocol
    {
        private const string Ns = "http://nfse.abrasf.org.br/";

        /// <summary>
        /// Invoke finds this method's SOAP attributes by the name it is given, so that string must
        /// stay equal to the C# method name. In wrapped document style the body is an element named
        /// after the method, with one child named after the parameter (mensagem), so renaming the
        /// parameter changes the XML sent. Element 0 of the returned array is the reply, cast to
        /// string.
        /// </summary>
        [SoapDocumentMethod(Ns + "RecepcionarLoteRps", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string RecepcionarLoteRps(string mensagem) => (string)Invoke("RecepcionarLoteRps", new object[] { mensagem })[0];

        [SoapDocumentMethod(Ns + "ConsultarLoteRps", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string ConsultarLoteRps(string mensagem) => (string)Invoke("ConsultarLoteRps", new object[] { mensagem })[0];

        /// <summary>
        /// Unlike its neighbours, this operation is spelled ConsultaNFSePorRPS, and the action, the
        /// wrapper element and the Invoke name all carry that exact spelling.
        /// </summary>
        [SoapDocumentMethod(Ns + "ConsultaNFSePorRPS", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string ConsultaNFSePorRPS(string mensagem) => (string)Invoke("ConsultaNFSePorRPS", new object[] { mensagem })[0];

        [SoapDocumentMethod(Ns + "CancelarNfse", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string CancelarNfse(string mensagem) => (string)Invoke("CancelarNfse", new object[] { mensagem })[0];

        [SoapDocumentMethod(Ns + "ConsultarUrlVisualizacaoNfse", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string ConsultarUrlVisualizacaoNfse(string mensagem) => (string)Invoke("ConsultarUrlVisualizacaoNfse", new object[] { mensagem })[0];
    }

    /// <summary>Cities whose service is "LoteRpsService" (enviar, consultarLote, ...).</summary>
    public abstract class LoteRpsServiceNFSe : SoapHttpClientProtocol
    {
        /// <summary>
        /// This value has no trailing slash. The methods below give an empty action, so it serves
        /// only as the namespace of the RPC request and response elements.
        /// </summary>
        private const string Ns = "http://proces.wsnfe2.dsfnet.com.br";

        /// <summary>
        /// This is RPC style with an empty action, so the SOAPAction header is empty and the server
        /// picks the operation from the body element named after the method. The argument travels
        /// as a part named mensagemXml in SOAP encoding rather than as literal XML.
        /// </summary>
        [SoapRpcMethod("", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string enviar(string mensagemXml) => (string)Invoke("enviar", new object[] { mensagemXml })[0];

        [SoapRpcMethod("", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string consultarLote(string mensagemXml) => (string)Invoke("consultarLote", new object[] { mensagemXml })[0];

        [SoapRpcMethod("", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string consultarNFSeRps(string mensagemXml) => (string)Invoke("consultarNFSeRps", new object[] { mensagemXml })[0];

        [SoapRpcMethod("", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string cancelar(string mensagemXml) => (string)Invoke("cancelar", new object[] { mensagemXml })[0];
    }
}

namespace selrovia.Dourados_Pro { [WebServiceBinding(Name = "ServicosSoap")] public class Servicos : NFSeWebService.ServicosNFSe { } }
namespace selrovia.NovoHamburgo_Pro { [WebServiceBinding(Name = "ServicosSoap")] public class Servicos : NFSeWebService.ServicosNFSe { } }
namespace selrovia.PraiaGrande_Pro { [WebServiceBinding(Name = "ServicosSoap")] public class Servicos : NFSeWebService.ServicosNFSe { } }
namespace SantaMaria_Pro { [WebServiceBinding(Name = "ServicosSoap")] public class Servicos : NFSeWebService.ServicosNFSe { } }
namespace nflwcf.Belem_Pro { [WebServiceBinding(Name = "LoteRpsServiceSoapBinding", Namespace = "http://proces.wsnfe2.dsfnet.com.br")] public class LoteRpsService : NFSeWebService.LoteRpsServiceNFSe { } }
namespace nflwcf.Campinas_Pro { [WebServiceBinding(Name = "LoteRpsServiceSoapBinding", Namespace = "http://proces.wsnfe2.dsfnet.com.br")] public class LoteRpsService : NFSeWebService.LoteRpsServiceNFSe { } }
namespace nflwcf.CampoGrande_Pro { [WebServiceBinding(Name = "LoteRpsServiceSoapBinding", Namespace = "http://proces.wsnfe2.dsfnet.com.br")] public class LoteRpsService : NFSeWebService.LoteRpsServiceNFSe { } }
namespace SaoLuis_Pro { [WebServiceBinding(Name = "LoteRpsServiceSoapBinding", Namespace = "http://proces.wsnfe2.dsfnet.com.br")] public class LoteRpsService : NFSeWebService.LoteRpsServiceNFSe { } }
