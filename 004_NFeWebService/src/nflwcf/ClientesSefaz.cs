// The tax authority's SOAP clients that the static calls name, one namespace per service and region
// (the generated proxies are not in the repository), all on nflwcf.ClienteSoap.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace nflwcf.NfeStatusServico_Pro_SCAN
{
    /// <summary>
    /// An empty contract that only gives this client its own type for ClientBase; the Invoke
    /// operation comes from IChamadaSoap.
    /// </summary>
    [ServiceContract] public interface INfeStatusServico2SoapClient : nflwcf.IChamadaSoap { }
    /// <summary>
    /// Adds nothing to CabecMsg. The caller fills cUF and versaoDados, and ClienteSoap writes them
    /// as the nfeCabecMsg header.
    /// </summary>
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeStatusServico2SoapClient : nflwcf.ClienteSoap<INfeStatusServico2SoapClient>
    {
        /// <summary>
        /// Only the namespace is fixed here; the binding and endpoint come from the caller, so the
        /// address passed in decides which server is reached.
        /// </summary>
        public NfeStatusServico2SoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2") { }
        public XmlNode nfeStatusServicoNF2(nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeStatusServicoNF2", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeStatusServico_Pro_SP
{
    /// <summary>
    /// Has the same shape as the SCAN status contract, but a separate type, because each namespace
    /// declares its own.
    /// </summary>
    [ServiceContract] public interface INfeStatusServico2Soap12Client : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeStatusServico2Soap12Client : nflwcf.ClienteSoap<INfeStatusServico2Soap12Client>
    {
        public NfeStatusServico2Soap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2") { }
        /// <summary>
        /// The header is taken by ref but never reassigned, so the caller's reference is unchanged
        /// and the request matches the non-ref SCAN variant.
        /// </summary>
        public XmlNode nfeStatusServicoNF2(ref nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeStatusServicoNF2", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeConsultaProtocolo_Pro_SCAN
{
    [ServiceContract] public interface INfeConsulta2SoapClient : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeConsulta2SoapClient : nflwcf.ClienteSoap<INfeConsulta2SoapClient>
    {
        /// <summary>
        /// The protocol query uses the NfeConsulta2 namespace, so its action ends in
        /// /NfeConsulta2/nfeConsultaNF2.
        /// </summary>
        public NfeConsulta2SoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2") { }
        /// <summary>
        /// The nfeCabecMsg header name makes ClienteSoap wrap the query document in nfeDadosMsg.
        /// </summary>
        public XmlNode nfeConsultaNF2(nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeConsultaNF2", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeConsultaProtocolo_Pro_SP
{
    [ServiceContract] public interface INfeConsulta2Soap12Client : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeConsulta2Soap12Client : nflwcf.ClienteSoap<INfeConsulta2Soap12Client>
    {
        /// <summary>
        /// Same namespace and action as the SCAN query; only the endpoint passed by the caller
        /// differs.
        /// </summary>
        public NfeConsulta2Soap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2") { }
        /// <summary>
        /// The ref parameter is passed on as is; Chamar never replaces it.
        /// </summary>
        public XmlNode nfeConsultaNF2(ref nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeConsultaNF2", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeConsultaDest_Pro_RS
{
    [ServiceContract] public interface INfeConsultaDestSoap12Client : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeConsultaDestSoap12Client : nflwcf.ClienteSoap<INfeConsultaDestSoap12Client>
    {
        public NfeConsultaDestSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest") { }
        /// <summary>
        /// Returns the first element under the result wrapper, or null when the reply holds no
        /// element there.
        /// </summary>
        public XmlNode nfeConsultaNFDest(ref nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeConsultaNFDest", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeConsultaDest_Pro_AN
{
    [ServiceContract] public interface INFeConsultaDestSoapClient : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NFeConsultaDestSoapClient : nflwcf.ClienteSoap<INFeConsultaDestSoapClient>
    {
        /// <summary>
        /// Same URI as the RS destination query, so the two produce the same request apart from the
        /// endpoint.
        /// </summary>
        public NFeConsultaDestSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest") { }
        /// <summary>
        /// Takes the header by value, unlike the RS variant; the message sent is the same.
        /// </summary>
        public XmlNode nfeConsultaNFDest(nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeConsultaNFDest", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeDownloadNF_Pro_RS
{
    [ServiceContract] public interface INfeDownloadNFSoap12Client : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeDownloadNFSoap12Client : nflwcf.ClienteSoap<INfeDownloadNFSoap12Client>
    {
        /// <summary>
        /// The download namespace; the action is .../NfeDownloadNF/nfeDownloadNF.
        /// </summary>
        public NfeDownloadNFSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF") { }
        /// <summary>
        /// The header carries cUF and versaoDados as text; the caller has to convert them before
        /// filling the header.
        /// </summary>
        public XmlNode nfeDownloadNF(ref nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeDownloadNF", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeDownloadNF_Pro_SVAN
{
    [ServiceContract] public interface INfeDownloadNFSoapClient : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeDownloadNFSoapClient : nflwcf.ClienteSoap<INfeDownloadNFSoapClient>
    {
        /// <summary>
        /// Same URI as the RS and AN download clients; the C# namespace only keeps the types apart.
        /// </summary>
        public NfeDownloadNFSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF") { }
        /// <summary>
        /// Non-ref header form; the request is built exactly as in the RS variant.
        /// </summary>
        public XmlNode nfeDownloadNF(nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeDownloadNF", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeDownloadNF_Pro_AN
{
    [ServiceContract] public interface INfeDownloadNFSoapClient : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeDownloadNFSoapClient : nflwcf.ClienteSoap<INfeDownloadNFSoapClient>
    {
        /// <summary>
        /// Identical to the SVAN download client except for its containing namespace.
        /// </summary>
        public NfeDownloadNFSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF") { }
        /// <summary>
        /// Returns null when the result wrapper has no element child.
        /// </summary>
        public XmlNode nfeDownloadNF(nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeDownloadNF", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.CteConsultaProtocolo200_Pro_SVC_RS
{
    [ServiceContract] public interface ICteConsultaSoap12Client : nflwcf.IChamadaSoap { }
    public class cteCabecMsg : nflwcf.CabecMsg { }
    public class CteConsultaSoap12Client : nflwcf.ClienteSoap<ICteConsultaSoap12Client>
    {
        public CteConsultaSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/cte/wsdl/CteConsulta") { }
        /// <summary>
        /// The cteCabecMsg header name makes the body wrapper cteDadosMsg, in the CT-e namespace.
        /// </summary>
        public XmlNode cteConsultaCT(ref cteCabecMsg cteCabecMsg, XmlNode cteDadosMsg) { return Chamar("cteConsultaCT", "cteCabecMsg", cteCabecMsg, cteDadosMsg); }
    }
}

namespace selrovia.CteStatusServico200_Pro_SVC_RS
{
    /// <summary>
    /// The contract type is the generic argument of the client below; any interface deriving from
    /// IChamadaSoap meets ClienteSoap's constraint.
    /// </summary>
    [ServiceContract] public interface CteStatusServicoSoap12 : nflwcf.IChamadaSoap { }
    /// <summary>
    /// The class name matches the header element, but the element name actually comes from the
    /// string passed to Chamar.
    /// </summary>
    public class cteCabecMsg : nflwcf.CabecMsg { }
    public class CteStatusServicoSoap12Client : nflwcf.ClienteSoap<CteStatusServicoSoap12>
    {
        public CteStatusServicoSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/cte/wsdl/CteStatusServico") { }
        public XmlNode cteStatusServicoCT(ref cteCabecMsg cteCabecMsg, XmlNode cteDadosMsg) { return Chamar("cteStatusServicoCT", "cteCabecMsg", cteCabecMsg, cteDadosMsg); }
    }
}

namespace nflwcf.CteConsultaProtocolo200_Pro_SVC_SP
{
    [ServiceContract] public interface ICteConsultaSoap12Client : nflwcf.IChamadaSoap { }
    public class cteCabecMsg : nflwcf.CabecMsg { }
    public class CteConsultaSoap12Client : nflwcf.ClienteSoap<ICteConsultaSoap12Client>
    {
        /// <summary>
        /// Same CT-e query URI as the RS client; the endpoint passed in selects the server.
        /// </summary>
        public CteConsultaSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/cte/wsdl/CteConsulta") { }
        /// <summary>
        /// The ref header is passed on unchanged.
        /// </summary>
        public XmlNode cteConsultaCT(ref cteCabecMsg cteCabecMsg, XmlNode cteDadosMsg) { return Chamar("cteConsultaCT", "cteCabecMsg", cteCabecMsg, cteDadosMsg); }
    }
}

namespace selrovia.CteStatusServico200_Pro_SVC_SP
{
    [ServiceContract] public interface CteStatusServicoSoap12 : nflwcf.IChamadaSoap { }
    public class cteCabecMsg : nflwcf.CabecMsg { }
    public class CteStatusServicoSoap12Client : nflwcf.ClienteSoap<CteStatusServicoSoap12>
    {
        /// <summary>
        /// Same status URI as the RS client under selrovia.
        /// </summary>
        public CteStatusServicoSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/cte/wsdl/CteStatusServico") { }
        /// <summary>
        /// The reply's first element under the result wrapper is returned as is, for the caller to
        /// parse.
        /// </summary>
        public XmlNode cteStatusServicoCT(ref cteCabecMsg cteCabecMsg, XmlNode cteDadosMsg) { return Chamar("cteStatusServicoCT", "cteCabecMsg", cteCabecMsg, cteDadosMsg); }
    }
}

namespace nflwcf.NfeStatusServico_Hom_SCAN
{
    [ServiceContract] public interface INfeStatusServico2SoapClient : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeStatusServico2SoapClient : nflwcf.ClienteSoap<INfeStatusServico2SoapClient>
    {
        /// <summary>
        /// The _Hom_ copy of the _Pro_ SCAN status client has the same types and namespace URI, so
        /// the requests differ only in the endpoint the caller supplies.
        /// </summary>
        public NfeStatusServico2SoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2") { }
        /// <summary>
        /// The body is wrapped in nfeDadosMsg, and the action ends in
        /// /NfeStatusServico2/nfeStatusServicoNF2.
        /// </summary>
        public XmlNode nfeStatusServicoNF2(nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeStatusServicoNF2", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeStatusServico_Hom_SP
{
    [ServiceContract] public interface INfeStatusServico2Soap12Client : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeStatusServico2Soap12Client : nflwcf.ClienteSoap<INfeStatusServico2Soap12Client>
    {
        /// <summary>
        /// Mirrors the _Pro_ SP status client, including the ref header.
        /// </summary>
        public NfeStatusServico2Soap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2") { }
        /// <summary>
        /// The ref argument is never reassigned.
        /// </summary>
        public XmlNode nfeStatusServicoNF2(ref nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeStatusServicoNF2", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeConsultaProtocolo_Hom_SCAN
{
    [ServiceContract] public interface INfeConsulta2SoapClient : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeConsulta2SoapClient : nflwcf.ClienteSoap<INfeConsulta2SoapClient>
    {
        /// <summary>
        /// The _Hom_ counterpart of the _Pro_ SCAN protocol query, with the same URI.
        /// </summary>
        public NfeConsulta2SoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2") { }
        /// <summary>
        /// The action ends in /NfeConsulta2/nfeConsultaNF2.
        /// </summary>
        public XmlNode nfeConsultaNF2(nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeConsultaNF2", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeConsultaProtocolo_Hom_SP
{
    [ServiceContract] public interface INfeConsulta2Soap12Client : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeConsulta2Soap12Client : nflwcf.ClienteSoap<INfeConsulta2Soap12Client>
    {
        /// <summary>
        /// Mirrors the _Pro_ SP protocol query.
        /// </summary>
        public NfeConsulta2Soap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2") { }
        /// <summary>
        /// The ref header leaves the caller's object in place.
        /// </summary>
        public XmlNode nfeConsultaNF2(ref nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeConsultaNF2", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeConsultaDest_Hom_RS
{
    [ServiceContract] public interface INfeConsultaDestSoap12Client : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeConsultaDestSoap12Client : nflwcf.ClienteSoap<INfeConsultaDestSoap12Client>
    {
        /// <summary>
        /// Keeps the capital-F NFeConsultaDest spelling of the _Pro_ RS client, so the action
        /// string is identical.
        /// </summary>
        public NfeConsultaDestSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest") { }
        /// <summary>
        /// The action ends in /NFeConsultaDest/nfeConsultaNFDest.
        /// </summary>
        public XmlNode nfeConsultaNFDest(ref nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeConsultaNFDest", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeConsultaDest_Hom_AN
{
    [ServiceContract] public interface INFeConsultaDestSoapClient : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NFeConsultaDestSoapClient : nflwcf.ClienteSoap<INFeConsultaDestSoapClient>
    {
        /// <summary>
        /// The _Hom_ counterpart of the _Pro_ AN destination query.
        /// </summary>
        public NFeConsultaDestSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest") { }
        /// <summary>
        /// Takes the header by value, like its _Pro_ AN counterpart.
        /// </summary>
        public XmlNode nfeConsultaNFDest(nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeConsultaNFDest", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeDownloadNF_Hom_RS
{
    [ServiceContract] public interface INfeDownloadNFSoap12Client : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeDownloadNFSoap12Client : nflwcf.ClienteSoap<INfeDownloadNFSoap12Client>
    {
        /// <summary>
        /// The _Hom_ RS download client, with the same NfeDownloadNF URI as every other download
        /// client here.
        /// </summary>
        public NfeDownloadNFSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF") { }
        /// <summary>
        /// Ref header form, as in the _Pro_ RS variant.
        /// </summary>
        public XmlNode nfeDownloadNF(ref nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeDownloadNF", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeDownloadNF_Hom_SVAN
{
    [ServiceContract] public interface INfeDownloadNFSoapClient : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeDownloadNFSoapClient : nflwcf.ClienteSoap<INfeDownloadNFSoapClient>
    {
        /// <summary>
        /// The _Hom_ SVAN download client; only its containing namespace sets it apart from the
        /// _Hom_ AN one.
        /// </summary>
        public NfeDownloadNFSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF") { }
        /// <summary>
        /// The action ends in /NfeDownloadNF/nfeDownloadNF.
        /// </summary>
        public XmlNode nfeDownloadNF(nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeDownloadNF", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.NfeDownloadNF_Hom_AN
{
    [ServiceContract] public interface INfeDownloadNFSoapClient : nflwcf.IChamadaSoap { }
    public class nfeCabecMsg : nflwcf.CabecMsg { }
    public class NfeDownloadNFSoapClient : nflwcf.ClienteSoap<INfeDownloadNFSoapClient>
    {
        /// <summary>
        /// The _Hom_ AN download client, identical in request shape to the other download clients.
        /// </summary>
        public NfeDownloadNFSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF") { }
        /// <summary>
        /// Returns the first element child of the result, or null.
        /// </summary>
        public XmlNode nfeDownloadNF(nfeCabecMsg nfeCabecMsg, XmlNode nfeDadosMsg) { return Chamar("nfeDownloadNF", "nfeCabecMsg", nfeCabecMsg, nfeDadosMsg); }
    }
}

namespace nflwcf.CteConsultaProtocolo200_Hom_SVC_RS
{
    [ServiceContract] public interface ICteConsultaSoap12Client : nflwcf.IChamadaSoap { }
    public class cteCabecMsg : nflwcf.CabecMsg { }
    public class CteConsultaSoap12Client : nflwcf.ClienteSoap<ICteConsultaSoap12Client>
    {
        /// <summary>
        /// The _Hom_ RS CT-e query; the body goes in cteDadosMsg under the CteConsulta namespace.
        /// </summary>
        public CteConsultaSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/cte/wsdl/CteConsulta") { }
        /// <summary>
        /// The action ends in /CteConsulta/cteConsultaCT.
        /// </summary>
        public XmlNode cteConsultaCT(ref cteCabecMsg cteCabecMsg, XmlNode cteDadosMsg) { return Chamar("cteConsultaCT", "cteCabecMsg", cteCabecMsg, cteDadosMsg); }
    }
}

namespace selrovia.CteStatusServico200_Hom_SVC_RS
{
    [ServiceContract] public interface CteStatusServicoSoap12 : nflwcf.IChamadaSoap { }
    public class cteCabecMsg : nflwcf.CabecMsg { }
    public class CteStatusServicoSoap12Client : nflwcf.ClienteSoap<CteStatusServicoSoap12>
    {
        /// <summary>
        /// The _Hom_ RS CT-e status client under selrovia, with the same URI as its _Pro_
        /// counterpart.
        /// </summary>
        public CteStatusServicoSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/cte/wsdl/CteStatusServico") { }
        /// <summary>
        /// The action ends in /CteStatusServico/cteStatusServicoCT.
        /// </summary>
        public XmlNode cteStatusServicoCT(ref cteCabecMsg cteCabecMsg, XmlNode cteDadosMsg) { return Chamar("cteStatusServicoCT", "cteCabecMsg", cteCabecMsg, cteDadosMsg); }
    }
}

namespace nflwcf.CteConsultaProtocolo200_Hom_SVC_SP
{
    [ServiceContract] public interface ICteConsultaSoap12Client : nflwcf.IChamadaSoap { }
    public class cteCabecMsg : nflwcf.CabecMsg { }
    public class CteConsultaSoap12Client : nflwcf.ClienteSoap<ICteConsultaSoap12Client>
    {
        /// <summary>
        /// The _Hom_ SP CT-e query, with a request identical to the RS one apart from the endpoint.
        /// </summary>
        public CteConsultaSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/cte/wsdl/CteConsulta") { }
        /// <summary>
        /// The ref header is passed on unchanged.
        /// </summary>
        public XmlNode cteConsultaCT(ref cteCabecMsg cteCabecMsg, XmlNode cteDadosMsg) { return Chamar("cteConsultaCT", "cteCabecMsg", cteCabecMsg, cteDadosMsg); }
    }
}

namespace selrovia.CteStatusServico200_Hom_SVC_SP
{
    [ServiceContract] public interface CteStatusServicoSoap12 : nflwcf.IChamadaSoap { }
    public class cteCabecMsg : nflwcf.CabecMsg { }
    public class CteStatusServicoSoap12Client : nflwcf.ClienteSoap<CteStatusServicoSoap12>
    {
        /// <summary>
        /// The _Hom_ SP CT-e status client; the endpoint passed in is all that sets it apart from
        /// the RS client.
        /// </summary>
        public CteStatusServicoSoap12Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress, "http://www.portalfiscal.inf.br/cte/wsdl/CteStatusServico") { }
        /// <summary>
        /// Returns the first element of the result, or null when there is none.
        /// </summary>
        public XmlNode cteStatusServicoCT(ref cteCabecMsg cteCabecMsg, XmlNode cteDadosMsg) { return Chamar("cteStatusServicoCT", "cteCabecMsg", cteCabecMsg, cteDadosMsg); }
    }
}
