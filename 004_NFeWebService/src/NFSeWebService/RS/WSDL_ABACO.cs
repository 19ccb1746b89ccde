/*
 * Holds six SOAP client proxies for a provider whose operations all share one shape: a single
 * Execute call that takes a header message and a data message as strings and returns one output
 * string. The proxies are protected nested classes, so only code in a derived class such as Canoas
 * can construct them. They differ only in binding name, SOAPAction and wrapper element names.
 * Unlike the Recife proxy, none of them reads cAmbiente: callers pick the URL and pass it to the
 * constructor.
 */
namespace NFSeWebService.RS
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// Not a proxy itself and has no instance state; it is a container whose static field and
    /// protected types derived classes reach.
    /// </summary>
    public class WSDL_ABACO
    {
        /// <summary>
        /// Environment code that derived classes read on each call: 2 for homologation, 1 for
        /// production. It is independent of Recife.cAmbiente, and its default 0 matches neither.
        /// </summary>
        public static sbyte cAmbiente;

        /// <summary>
        /// Binding for batch submission; the namespace in the attribute also qualifies the request
        /// and response wrappers below.
        /// </summary>
        [DesignerCategory("code"), DebuggerStepThrough, WebServiceBinding(Name = "RecepcionarLoteRPSSoapBinding", Namespace = "http://www.e-nfs.com.br"), GeneratedCode("wsdl", "2.0.50727.3038")]
        protected class RecepcionarLoteRPS : SoapHttpClientProtocol
        {
            [SoapDocumentMethod("http://www.e-nfs.com.braction/ARECEPCIONARLOTERPS.Execute", RequestElementName = "RecepcionarLoteRPS.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "RecepcionarLoteRPS.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
            [return: XmlElement("Outputxml")]
            public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
            {
                // The name passed to Invoke must match this method's name so the framework can
                // find the SoapDocumentMethod attribute. The two arguments become Nfsecabecmsg and
                // Nfsedadosmsg elements inside RecepcionarLoteRPS.Execute, in the order given,
                // with their text escaped as XML.
                object[] objArray1 = Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg });
                // The response wrapper holds one Outputxml element, so the result array has one
                // entry. If that element is absent the cast yields null, and a SOAP fault makes
                // Invoke throw.
                return (string) objArray1[0];
            }

            public RecepcionarLoteRPS(string sURL)
            {
                // flag is set only after Url has been assigned. If the assignment throws, the
                // finally block disposes the base protocol before the exception propagates.
                bool flag = false;
                try
                {
                    // The URL is taken as given, with no environment check here; the caller
                    // decides between test and production.
                    this.Url = sURL;
                    flag = true;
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

        [WebServiceBinding(Name = "ConsultarLoteRpsSoapBinding", Namespace = "http://www.e-nfs.com.br"), DesignerCategory("code"), GeneratedCode("wsdl", "2.0.50727.3038"), DebuggerStepThrough]
        protected class ConsultarLoteRPS : SoapHttpClientProtocol
        {
            /// <summary>
            /// The wire element is ConsultarLoteRps.Execute with a lowercase "ps", unlike the class
            /// name; only the attribute string matters on the wire.
            /// </summary>
            [SoapDocumentMethod("http://www.e-nfs.com.braction/ACONSULTARLOTERPS.Execute", RequestElementName = "ConsultarLoteRps.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "ConsultarLoteRps.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
            [return: XmlElement("Outputxml")]
            public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
            {
                object[] objArray1 = Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg });
                return (string) objArray1[0];
            }

            public ConsultarLoteRPS(string sURL)
            {
                bool flag = false;
                try
                {
                    this.Url = sURL;
                    flag = true;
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

        [DesignerCategory("code"), WebServiceBinding(Name = "ConsultarNfsePorRpsSoapBinding", Namespace = "http://www.e-nfs.com.br"), GeneratedCode("wsdl", "2.0.50727.3038"), DebuggerStepThrough]
        protected class ConsultarNfsePorRPS : SoapHttpClientProtocol
        {
            /// <summary>
            /// The request element is ConsultarNfsePorRps.Execute; everything else mirrors the
            /// other proxies, including the Outputxml return element.
            /// </summary>
            [SoapDocumentMethod("http://www.e-nfs.com.braction/ACONSULTARNFSEPORRPS.Execute", RequestElementName = "ConsultarNfsePorRps.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "ConsultarNfsePorRps.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
            [return: XmlElement("Outputxml")]
            public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
            {
                object[] objArray1 = Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg });
                return (string) objArray1[0];
            }

            public ConsultarNfsePorRPS(string sURL)
            {
                bool flag = false;
                try
                {
                    this.Url = sURL;
                    flag = true;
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

        [DebuggerStepThrough, WebServiceBinding(Name = "CancelarNfseSoapBinding", Namespace = "http://www.e-nfs.com.br"), GeneratedCode("wsdl", "2.0.50727.3038"), DesignerCategory("code")]
        protected class CancelarNFSe : SoapHttpClientProtocol
        {
            /// <summary>
            /// Cancellation travels the same path as a query: the caller's data message carries the
            /// cancellation request, and the reply comes back as a plain string.
            /// </summary>
            [SoapDocumentMethod("http://www.e-nfs.com.braction/ACANCELARNFSE.Execute", RequestElementName = "CancelarNfse.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "CancelarNfse.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
            [return: XmlElement("Outputxml")]
            public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
            {
                object[] objArray1 = Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg });
                return (string) objArray1[0];
            }

            public CancelarNFSe(string sURL)
            {
                bool flag = false;
                try
                {
                    this.Url = sURL;
                    flag = true;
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

        [DebuggerStepThrough, GeneratedCode("wsdl", "2.0.50727.3038"), WebServiceBinding(Name = "ConsultarNfseSoapBinding", Namespace = "http://www.e-nfs.com.br"), DesignerCategory("code")]
        protected class ConsultarNFSe : SoapHttpClientProtocol
        {
            [SoapDocumentMethod("http://www.e-nfs.com.braction/ACONSULTARNFSE.Execute", RequestElementName = "ConsultarNfse.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "ConsultarNfse.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
            [return: XmlElement("Outputxml")]
            public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
            {
                // Each nested class defines its own Execute with the same signature, so Invoke
                // resolves "Execute" against this class's metadata and not another proxy's.
                object[] objArray1 = Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg });
                return (string) objArray1[0];
            }

            public ConsultarNFSe(string sURL)
            {
                bool flag = false;
                try
                {
                    this.Url = sURL;
                    flag = true;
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

        /// <summary>
        /// Binding for batch status queries, with the same constructor and Execute shape as the
        /// other five.
        /// </summary>
        [DesignerCategory("code"), WebServiceBinding(Name = "ConsultarSituacaoLoteRpsSoapBinding", Namespace = "http://www.e-nfs.com.br"), DebuggerStepThrough, GeneratedCode("wsdl", "2.0.50727.3038")]
        protected class ConsultarSituacaoLoteRPS : SoapHttpClientProtocol
        {
            [SoapDocumentMethod("http://www.e-nfs.com.braction/ACONSULTARSITUACAOLOTERPS.Execute", RequestElementName = "ConsultarSituacaoLoteRps.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "ConsultarSituacaoLoteRps.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
            [return: XmlElement("Outputxml")]
            public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
            {
                object[] objArray1 = Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg });
                return (string) objArray1[0];
            }

            public ConsultarSituacaoLoteRPS(string sURL)
            {
                bool flag = false;
                try
                {
                    // The same URL and disposal logic is copied into all six constructors, so a
                    // change here applies to this proxy only.
                    this.Url = sURL;
                    flag = true;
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
}
