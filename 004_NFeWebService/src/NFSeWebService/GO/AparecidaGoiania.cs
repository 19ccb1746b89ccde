namespace NFSeWebService.GO {
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Web.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServicosSoap", Namespace="http://www.issnetonline.com.br/webservice/nfd")]
    public class AparecidaGoiania : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public static sbyte cAmbiente = default(sbyte);
        public AparecidaGoiania() {
            if ((cAmbiente == 2)) {
                this.Url = "http://www.issnetonline.com.br/webserviceabrasf/homologacao/servicos.asm" +
                    "x";
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.issnetonline.com.br/webservice/nfd/RecepcionarLoteRps", RequestNamespace="http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace="http://www.issnetonline.com.br/webservice/nfd", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RecepcionarLoteRps(string xml) {
            object[] results = this.Invoke("RecepcionarLoteRps", new object[] {
                        xml});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.issnetonline.com.br/webservice/nfd/ConsultaSituacaoLoteRPS", RequestNamespace="http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace="http://www.issnetonline.com.br/webservice/nfd", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultaSituacaoLoteRPS(string xml) {
            object[] results = this.Invoke("ConsultaSituacaoLoteRPS", new object[] {
                        xml});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.issnetonline.com.br/webservice/nfd/ConsultarSituacaoLoteRPS", RequestNamespace="http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace="http://www.issnetonline.com.br/webservice/nfd", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarSituacaoLoteRPS(string xml) {
            object[] results = this.Invoke("ConsultarSituacaoLoteRPS", new object[] {
                        xml});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.issnetonline.com.br/webservice/nfd/ConsultaNFSePorRPS", RequestNamespace="http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace="http://www.issnetonline.com.br/webservice/nfd", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultaNFSePorRPS(string xml) {
            object[] results = this.Invoke("ConsultaNFSePorRPS", new object[] {
                        xml});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.issnetonline.com.br/webservice/nfd/ConsultarNFSePorRPS", RequestNamespace="http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace="http://www.issnetonline.com.br/webservice/nfd", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarNFSePorRPS(string xml) {
            object[] results = this.Invoke("ConsultarNFSePorRPS", new object[] {
                        xml});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.issnetonline.com.br/webservice/nfd/ConsultarLoteRps", RequestNamespace="http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace="http://www.issnetonline.com.br/webservice/nfd", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarLoteRps(string xml) {
            object[] results = this.Invoke("ConsultarLoteRps", new object[] {
                        xml});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.issnetonline.com.br/webservice/nfd/ConsultarNfse", RequestNamespace="http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace="http://www.issnetonline.com.br/webservice/nfd", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarNfse(string xml) {
            object[] results = this.Invoke("ConsultarNfse", new object[] {
                        xml});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.issnetonline.com.br/webservice/nfd/CancelarNfse", RequestNamespace="http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace="http://www.issnetonline.com.br/webservice/nfd", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CancelarNfse(string xml) {
            object[] results = this.Invoke("CancelarNfse", new object[] {
                        xml});
            return ((string)(results[0]));
        }
    }
}
