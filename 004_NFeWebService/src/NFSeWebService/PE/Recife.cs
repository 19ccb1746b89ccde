/*
 * Client proxy, built on SoapHttpClientProtocol, for the Recife service that takes RPS batches and
 * runs NFS-e queries and cancellations. The static cAmbiente picks the endpoint only while an
 * instance is being constructed. It must therefore be set before new Recife(), and changing it
 * later does not move proxies that already exist. Each public method sends one XML message string
 * through Invoke inside a literal, wrapped document request whose element names come from that
 * method's SoapDocumentMethod attribute, and returns the one string the response carries.
 */
namespace NFSeWebService.PE
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [WebServiceBinding(Name="NfseSoap", Namespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd"), GeneratedCode("wsdl", "2.0.50727.3038"), DebuggerStepThrough, DesignerCategory("code")]
    public class Recife : SoapHttpClientProtocol
    {
        /// <summary>
        /// Environment code shared by every Recife instance in the process: 2 selects the
        /// homologation (test) host and 1 the production host. Any other value, including the
        /// default 0, leaves Url unset by this constructor.
        /// </summary>
        public static sbyte cAmbiente;

        [SoapDocumentMethod("http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd/WSNacional/ConsultarNfse", RequestElementName="ConsultarNfseEnvio", RequestNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", ResponseElementName="ConsultarNfseResposta", ResponseNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfseResposta")]
        public string ConsultarNfse(string MensagemXML)
        {
            // Invoke looks this method up by the name passed in to read its attribute, so the
            // string must match the method name. MensagemXML becomes the text of a child element
            // of ConsultarNfseEnvio, so any markup in it is escaped, not embedded.
            object[] results = this.Invoke("ConsultarNfse", new object[] { MensagemXML });
            // The wrapped style yields one result value, read from index 0. A SOAP fault makes
            // Invoke throw instead of returning.
            return ((string) results[0]);
        }

        [return: XmlElement("ConsultarNfseRpsResposta")]
        [SoapDocumentMethod("http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd/WSNacional/ConsultarNfsePorRps", RequestElementName="ConsultarNfseRpsEnvio", RequestNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", ResponseElementName="ConsultarNfseRpsResposta", ResponseNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string ConsultarNfsePorRps(string MensagemXML)
        {
            // On the wire the request wrapper is ConsultarNfseRpsEnvio, not the method name, so
            // the C# name and the element name differ here.
            object[] results = this.Invoke("ConsultarNfsePorRps", new object[] { MensagemXML });
            return ((string) results[0]);
        }

        [SoapDocumentMethod("http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd/WSNacional/ConsultarLoteRps", RequestElementName="ConsultarLoteRpsEnvio", RequestNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", ResponseElementName="ConsultarLoteRpsResposta", ResponseNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsRpsResposta")]
        public string ConsultarLoteRps(string MensagemXML)
        {
            object[] results = this.Invoke("ConsultarLoteRps", new object[] { MensagemXML });
            return ((string) results[0]);
        }

        [SoapDocumentMethod("http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd/WSNacional/ConsultarSituacaoLoteRps", RequestElementName="ConsultarSituacaoLoteRpsEnvio", RequestNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", ResponseElementName="ConsultarSituacaoLoteRpsNfseResposta", ResponseNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResposta")]
        public string ConsultarSituacaoLoteRps(string MensagemXML)
        {
            object[] results = this.Invoke("ConsultarSituacaoLoteRps", new object[] { MensagemXML });
            return ((string) results[0]);
        }

        [SoapDocumentMethod("http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd/WSNacional/RecepcionarLoteRps", RequestElementName="EnviarLoteRpsEnvio", RequestNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", ResponseElementName="EnviarLoteRpsResposta", ResponseNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("EnviarLoteRpsResposta")]
        public string RecepcionarLoteRps(string MensagemXML)
        {
            // The SOAPAction names RecepcionarLoteRps, but the message is wrapped in
            // EnviarLoteRpsEnvio and the reply is expected as EnviarLoteRpsResposta.
            object[] results = this.Invoke("RecepcionarLoteRps", new object[] { MensagemXML });
            return ((string) results[0]);
        }

        [SoapDocumentMethod("http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd/WSNacional/CancelarNfse", RequestElementName="CancelarNfseEnvio", RequestNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", ResponseElementName="CancelarNfseResposta", ResponseNamespace="http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResposta")]
        public string CancelarNfse(string MensagemXML)
        {
            object[] results = this.Invoke("CancelarNfse", new object[] { MensagemXML });
            return ((string) results[0]);
        }

        public Recife()
        {
            // flag turns true once an environment branch finishes. If assigning Url throws, flag
            // stays false and the finally block disposes the half-built proxy before the exception
            // leaves the constructor.
            bool flag = false;
            try
            {
                // Example: cAmbiente = 2 gives the homologation host and 1 gives the production
                // host. Both hosts serve the same service path.
                if (cAmbiente == 2)
                {
                    this.Url = "https://homologacao.nfse.recife.pe.gov.br/WSNacional/nfse.asmx";
                    flag = true;
                }
                else if (cAmbiente == 1)
                {
                    this.Url = "https://nfse.recife.pe.gov.br/WSNacional/nfse.asmx";
                    flag = true;
                }
                else
                {
                    // Unknown codes still count as success, so nothing is disposed and the proxy
                    // is returned without a Url set by this class.
                    flag = true;
                }
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }
    }
}
