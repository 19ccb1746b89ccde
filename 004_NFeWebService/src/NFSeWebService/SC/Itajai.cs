namespace NFSeWebService.SC {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServicesPortBinding", Namespace="http://service.nfse.integracao.ws.publica/")]
    public class Itajai : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public static sbyte cAmbiente = default(sbyte);
        public Itajai() {
            if ((cAmbiente == 2)) {
                this.Url = "http://servicos.publicainformatica.com.br:8080/nfse_integracao/Services";
            } else if ((cAmbiente == 1)) {
                this.Url = "http://nfse.itajai.sc.gov.br:8080/nfse_integracao/Services";
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://service.nfse.integracao.ws.publica/", ResponseNamespace="http://service.nfse.integracao.ws.publica/", Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string RecepcionarLoteRps(string XML) {
            object[] results = this.Invoke("RecepcionarLoteRps", new object[] {
                        XML});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://service.nfse.integracao.ws.publica/", ResponseNamespace="http://service.nfse.integracao.ws.publica/", Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string GerarNfse(string XML) {
            object[] results = this.Invoke("GerarNfse", new object[] {
                        XML});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://service.nfse.integracao.ws.publica/", ResponseNamespace="http://service.nfse.integracao.ws.publica/", Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string ConsultarSituacaoLoteRps(string XML) {
            object[] results = this.Invoke("ConsultarSituacaoLoteRps", new object[] {
                        XML});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://service.nfse.integracao.ws.publica/", ResponseNamespace="http://service.nfse.integracao.ws.publica/", Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string ConsultarNfsePorRps(string XML) {
            object[] results = this.Invoke("ConsultarNfsePorRps", new object[] {
                        XML});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://service.nfse.integracao.ws.publica/", ResponseNamespace="http://service.nfse.integracao.ws.publica/", Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string ConsultarLoteRps(string XML) {
            object[] results = this.Invoke("ConsultarLoteRps", new object[] {
                        XML});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://service.nfse.integracao.ws.publica/", ResponseNamespace="http://service.nfse.integracao.ws.publica/", Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string ConsultarNfseFaixa(string XML) {
            object[] results = this.Invoke("ConsultarNfseFaixa", new object[] {
                        XML});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://service.nfse.integracao.ws.publica/", ResponseNamespace="http://service.nfse.integracao.ws.publica/", Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string CancelarNfse(string XML) {
            object[] results = this.Invoke("CancelarNfse", new object[] {
                        XML});
            return ((string)(results[0]));
        }
    }
}
