/*
 * Calls a SOAP web service with retries, either through a subclass's own client code or through a
 * proxy class built at run time from a WSDL file or loaded from a compiled DLL.
 * CChamaWebServiceParam carries the settings for a call. Executar sets process-wide
 * ServicePointManager options, takes the static path when no WSDL path is given and the dynamic
 * path otherwise, and restores the saved options after each attempt. The dynamic path compiles
 * once per instance and then drives the generated proxy entirely by reflection, taking class,
 * method and property names from virtual hooks that subclasses override. The static path hands the
 * call to OnChamarStatico, which can reuse OnGetCustomBinding, OnGetEndpointAddress and
 * OnGetCertificate.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Web.Services.Description;
using System.Xml;
using RENLELIO;

/// <summary>
/// Holds the settings for one web service call; all of them come from the constructor arguments
/// except the two service-point limits and the security protocol.
/// </summary>
internal class CChamaWebServiceParam
{
    public CChamaWebServiceParam(string ArquivoWSDL, bool bIgnorar_ServerCertificate, bool Expect100Continue, byte[] CertificadoData, string sSenha, uint iTimeOut, string sProxyServer, string sProxyServer_Usuario, string sProxyServer_Senha, string sProxyServer_Dominio, ushort iProxyPort,
    Uri UrlWebService, uint iQuantidadeTentativas, sbyte cAmbiente, uint ltpSEFAZ)
    {
        m_ArquivoWSDL = ArquivoWSDL;
        m_bIgnorar_ServerCertificate = bIgnorar_ServerCertificate;
        m_Expect100Continue = Expect100Continue;
        // The two service-point limits are not arguments: they are copied from
        // CVariaveisPublicasOriginais, the same source Executar restores from after each attempt.
        m_MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
        m_MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
        m_CertificadoData = CertificadoData;
        m_sSenha = sSenha;
        m_iTimeOut = iTimeOut;
        m_sProxyServer = sProxyServer;
        m_sProxyServer_Usuario = sProxyServer_Usuario;
        m_sProxyServer_Senha = sProxyServer_Senha;
        m_sProxyServer_Dominio = sProxyServer_Dominio;
        m_iProxyPort = iProxyPort;
        m_UrlWebService = UrlWebService;
        m_iQuantidadeTentativas = iQuantidadeTentativas;
        m_cAmbiente = cAmbiente;
        m_ltpSEFAZ = ltpSEFAZ;
    }

    public string m_ArquivoWSDL { get; set; }
    public bool m_bIgnorar_ServerCertificate { get; set; }
    public bool m_Expect100Continue { get; set; }
    public int m_MaxServicePointIdleTime { get; set; }
    public int m_MaxServicePoints { get; set; }
    public byte[] m_CertificadoData { get; set; }
    public string m_sSenha { get; set; }
    /// <summary>
    /// Timeout in milliseconds; only values from 1 to 3600000 (one hour) are applied, and anything
    /// else leaves the client's or binding's default in place.
    /// </summary>
    public uint m_iTimeOut { get; set; }
    public string m_sProxyServer { get; set; }
    public string m_sProxyServer_Usuario { get; set; }
    public string m_sProxyServer_Senha { get; set; }
    public string m_sProxyServer_Dominio { get; set; }
    public ushort m_iProxyPort { get; set; }
    public Uri m_UrlWebService { get; set; }
    /// <summary>
    /// Number of attempts Executar makes; zero means no attempt at all, and Executar returns null.
    /// </summary>
    public uint m_iQuantidadeTentativas { get; set; }
    /// <summary>
    /// Defaults to allowing TLS 1.0, 1.1 and 1.2; it is not a constructor argument, so set the
    /// property after construction to change it.
    /// </summary>
    public SecurityProtocolType m_ProtocoloDeSeguranca { get; set; } = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
    /// <summary>
    /// This and m_ltpSEFAZ are read by subclasses' OnChamarStatico to choose which generated client
    /// to call.
    /// </summary>
    public sbyte m_cAmbiente { get; set; }
    public uint m_ltpSEFAZ { get; set; }
}
internal abstract class CChamaWebService
{
    /// <summary>
    /// Set only after CompilarWSDL succeeds, so later calls on the same instance reuse m_Assembly;
    /// a compile that throws leaves it false and the next attempt compiles again.
    /// </summary>
    private bool m_bWSDLCompilado;
    private Assembly m_Assembly;

    protected CChamaWebServiceParam m_param;

    public CChamaWebService(CChamaWebServiceParam param)
    {
        m_param = param;
    }

    /// <summary>
    /// Tries the call up to m_iQuantidadeTentativas times, one second apart, and returns the first
    /// result; the failure on the last try is rethrown. With 3 tries, failures on tries 0 and 1
    /// each sleep 1 s, and a failure on try 2 meets 2 + 1 &gt;= 3 and is thrown. A call that
    /// returns null counts as success and is not retried.
    /// </summary>
    public XmlNode Executar(string sVersaoDados_CabecMsg, int iUF_CabecMsg, XmlNode xmlDadoscMsg)
    {
        XmlNode xmlRetorno = null;
        var tentativas = 0u;
        bool bRetornoOK = false;
        while (tentativas < m_param.m_iQuantidadeTentativas && !bRetornoOK)
        {
            try
            {
                // The replacement callback is installed only for this attempt; the finally block
                // puts back the saved one whether or not it was replaced.
                if (m_param.m_bIgnorar_ServerCertificate)
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(Module1.ValidarCertificadoServidor);
                }

                // These ServicePointManager values are process-wide, so they also apply to any
                // other request made while this call is running.
                System.Net.ServicePointManager.SecurityProtocol = m_param.m_ProtocoloDeSeguranca;
                System.Net.ServicePointManager.Expect100Continue = m_param.m_Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = m_param.m_MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = m_param.m_MaxServicePoints;
                // A null or empty WSDL path selects the subclass's static client; any other path
                // selects the reflection-driven proxy.
                if (string.IsNullOrEmpty(m_param.m_ArquivoWSDL))
                {
                    xmlRetorno = ChamarStatico(sVersaoDados_CabecMsg, iUF_CabecMsg, xmlDadoscMsg);
                }
                else
                {
                    xmlRetorno = ChamarDinamico(sVersaoDados_CabecMsg, iUF_CabecMsg, xmlDadoscMsg);
                }

                bRetornoOK = true;
                // The break still runs the finally block, so the global settings are restored on
                // success too, and tentativas is not incremented.
                break;
            }
            catch (Exception ex)
            {
                // Compares against the next attempt number so that the last failure is rethrown
                // instead of slept on; earlier failures are dropped.
                if (tentativas + 1u >= m_param.m_iQuantidadeTentativas)
                {
                    throw ex;
                }
                Thread.Sleep(1000);
            }
            finally
            {
                // Runs after every attempt, successful or not, so the saved global values are back
                // in place before the next try or the return.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
                System.Net.ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
            }

            tentativas++;
        }

        // Null when m_iQuantidadeTentativas is zero or when the service itself returned null.
        return xmlRetorno;
    }

    /// <summary>
    /// A non-empty proxy server becomes the process-wide default proxy, with credentials, which the
    /// binding from OnGetCustomBinding picks up through UseDefaultWebProxy; with an empty server
    /// the current default proxy is left unchanged.
    /// </summary>
    private XmlNode ChamarStatico(string sVersaoDados_CabecMsg, int iUF_CabecMsg, XmlNode xmlDadoscMsg)
    {
        if (m_param.m_sProxyServer.Length != 0)
        {
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(m_param.m_sProxyServer, m_param.m_iProxyPort);
            System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(m_param.m_sProxyServer_Usuario, m_param.m_sProxyServer_Senha, m_param.m_sProxyServer_Dominio);
        }

        return OnChamarStatico(sVersaoDados_CabecMsg, iUF_CabecMsg, xmlDadoscMsg);
    }

    /// <summary>
    /// Builds the proxy from the cached assembly, configures it in a fixed order and calls the
    /// method named by OnGetFuncao with the data node as its only argument. The class name from
    /// OnGetServiceName is looked up exactly as given, which matches compiled WSDLs because
    /// CompileAssembly puts the generated classes in an unnamed namespace. Assembly.CreateInstance
    /// returns null for an unknown name, and the GetType call after it then fails.
    /// </summary>
    private XmlNode ChamarDinamico(string sVersaoDados_CabecMsg, int iUF_CabecMsg, XmlNode xmlDadoscMsg)
    {
        if (!m_bWSDLCompilado)
        {
            CompilarWSDL();
        }

        string sServiceName;
        // The cast hands the hooks the state code as a ushort, as their signatures require.
        ushort iUF = (ushort)iUF_CabecMsg;
        string sFuncao;

        sServiceName = OnGetServiceName(sVersaoDados_CabecMsg, iUF);
        sFuncao = OnGetFuncao(sVersaoDados_CabecMsg, iUF);

        var oInstance = m_Assembly.CreateInstance(sServiceName);
        var oType = oInstance.GetType();

        // Set certificado de cliente web service
        SetWebServiceCertificado(oInstance, OnGetCertificate());

        // Set time out web service
        SetWebServiceTimeOut(oInstance, (int)m_param.m_iTimeOut);

        // Set proxy web service
        SetWebServiceProxy(oInstance, m_param.m_sProxyServer, m_param.m_sProxyServer_Usuario, m_param.m_sProxyServer_Senha, m_param.m_sProxyServer_Dominio, m_param.m_iProxyPort);

        // Set URL web service
        SetWebServiceUrl(oInstance, m_param.m_UrlWebService);

        // Set cabecMsg web service
        SetWebServiceCabecMsg(oInstance, sVersaoDados_CabecMsg, iUF_CabecMsg);

        // The data node is the single argument, and the generated method's return value is cast to
        // XmlNode.
        object[] oParam = new object[] { xmlDadoscMsg };

        return (XmlNode)oType.InvokeMember(sFuncao, System.Reflection.BindingFlags.InvokeMethod, null, oInstance, oParam);
    }

    /// <summary>
    /// A path ending in .dll, in any letter case, is loaded as an already compiled proxy assembly;
    /// any other path is read as a WSDL description and compiled in memory.
    /// </summary>
    private void CompilarWSDL()
    {

        // Verifica se o arquivo WSDL já possui o dll compilado
        // Caso tenha, carrega o dll, caso contrário compila o WSDL
        if (string.Compare(System.IO.Path.GetExtension(m_param.m_ArquivoWSDL), ".dll", true) == 0)
        {
            m_Assembly = Assembly.LoadFile(m_param.m_ArquivoWSDL);
        }

        else
        {
            // The importer is set up to produce client-side proxy classes whose data types expose
            // properties rather than public fields.
            ServiceDescription oServiceDescription = ServiceDescription.Read(m_param.m_ArquivoWSDL);
            var descriptionImporter = new ServiceDescriptionImporter();
            descriptionImporter.AddServiceDescription(oServiceDescription, null, null);
            descriptionImporter.Style = ServiceDescriptionImportStyle.Client;
            descriptionImporter.CodeGenerationOptions = System.Xml.Serialization.CodeGenerationOptions.GenerateProperties;
            m_Assembly = CompileAssembly(descriptionImporter);
        }

        m_bWSDLCompilado = true;
    }

    /// <summary>
    /// References the four framework assemblies that the generated proxy code uses, and asks for an
    /// in-memory library rather than an executable.
    /// </summary>
    private CompilerParameters GetParametroCompilacao()
    {
        var nameSpaces = new[]
            { "System.dll", "System.Xml.dll", "System.Web.Services.dll", "System.Data.dll" };
        var oCompilerParameters = new CompilerParameters(nameSpaces);

        oCompilerParameters.GenerateExecutable = false;
        oCompilerParameters.GenerateInMemory = true;
        oCompilerParameters.TreatWarningsAsErrors = false;
        oCompilerParameters.WarningLevel = 4;

        return oCompilerParameters;
    }

    private System.Web.Services.Description.ServiceDescriptionImporter GetServiceDescriptionImporter(ServiceDescription oServiceDescription)
    {
        var oServiceDescriptionImporter = new ServiceDescriptionImporter();
        oServiceDescriptionImporter.AddServiceDescription(oServiceDescription, null, null);
        oServiceDescriptionImporter.Style = ServiceDescriptionImportStyle.Client;
        oServiceDescriptionImporter.CodeGenerationOptions = System.Xml.Serialization.CodeGenerationOptions.GenerateProperties;
        return oServiceDescriptionImporter;
        
    }

    /// <summary>
    /// Import returns warning flags, and only a result of zero goes on to compilation; any warning
    /// ends in the "WSDL inválido" exception. The namespace added to the compile unit has no name,
    /// so the generated classes land in the global namespace.
    /// </summary>
    private Assembly CompileAssembly(ServiceDescriptionImporter descriptionImporter)
    {
        var oCodeNamespace = new CodeNamespace();
        var oCompileUnit = new CodeCompileUnit();

        oCompileUnit.Namespaces.Add(oCodeNamespace);

        if (descriptionImporter.Import(oCodeNamespace, oCompileUnit) == 0)
        {
            var oCodeDomProvider = CodeDomProvider.CreateProvider("CSharp");
            var oCompilerParameter = GetParametroCompilacao();
            CodeCompileUnit[] units = new[] { oCompileUnit };
            var oCompilerResults = oCodeDomProvider.CompileAssemblyFromDom(oCompilerParameter, units);
            // Each compiler message is written under one heading line and thrown as a single
            // exception, so the caller sees all of them at once; Executar then treats it like any
            // other failed attempt.
            if (oCompilerResults.Errors.Count > 0)
            {
                var oStringWriter = new System.IO.StringWriter();
                oStringWriter.WriteLine("Erro de compilação ao gerar o binario do WSDL");
                for (int i = 0; i < oCompilerResults.Errors.Count; i++)
                {
                    var oCompilerError = oCompilerResults.Errors[i];
                    oStringWriter.WriteLine(oCompilerError);
                }
                throw new Exception(oStringWriter.ToString());
            }

            return oCompilerResults.CompiledAssembly;
        }

        throw new Exception("WSDL inválido");
    }

    /// <summary>
    /// Reads the proxy's ClientCertificates collection through reflection and adds the given
    /// certificate to it; each call adds one more entry to that object's collection.
    /// </summary>
    private void SetWebServiceCertificado(object obj, X509Certificate2 certificate)
    {
        var oType = obj.GetType();
        object[] oParam0 = new object[] { };
        object oX509CertificateCollection = oType.InvokeMember("ClientCertificates", System.Reflection.BindingFlags.GetProperty, null, obj, oParam0);

        var oX509Type = oX509CertificateCollection.GetType();
        object[] oParam1 = new object[] { certificate };
        oX509Type.InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, oX509CertificateCollection, oParam1);
    }

    /// <summary>
    /// Values outside 1 to 3600000 ms leave the proxy's own default timeout; for example, 30000
    /// sets 30 seconds.
    /// </summary>
    private void SetWebServiceTimeOut(object obj, int iTimeOut)
    {
        if (iTimeOut >= 1 && iTimeOut <= 3600000)
        {
            var oType = obj.GetType();
            object[] oParam = new object[] { iTimeOut };
            oType.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, obj, oParam);
        }
    }

    /// <summary>
    /// First replaces the process-wide default proxy with a WebProxy that has no address. Then,
    /// only when a server is given, it sets a proxy on the generated object itself. Credentials are
    /// attached only when a user name or password is present; a domain alone is not enough.
    /// </summary>
    private void SetWebServiceProxy(object obj, string sProxyServer, string sProxyServer_Usuario, string sProxyServer_Senha, string sProxyServer_Dominio, int iProxyPort)
    {
        System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy();

        if (sProxyServer.Length != 0)
        {
            var oType = obj.GetType();
            var oProxy = new System.Net.WebProxy(sProxyServer, iProxyPort);

            // Check for Credentials
            if (!string.IsNullOrEmpty(sProxyServer_Usuario) || !string.IsNullOrEmpty(sProxyServer_Senha))
            {
                oProxy.Credentials = new System.Net.NetworkCredential(sProxyServer_Usuario, sProxyServer_Senha, sProxyServer_Dominio);
            }

            object[] oParam = new object[] { oProxy };

            oType.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, obj, oParam);
        }
    }

    /// <summary>
    /// Replaces the endpoint address taken from the WSDL with the configured URL, passed as a
    /// string.
    /// </summary>
    private void SetWebServiceUrl(object obj, Uri oUri)
    {
        var oType = obj.GetType();
        object[] oParam = new object[] { oUri.ToString() };

        oType.InvokeMember("Url", System.Reflection.BindingFlags.SetProperty, null, obj, oParam);
    }

    /// <summary>
    /// Builds the SOAP header only when OnGetCabecMsg names a header class for this state; the base
    /// version returns null, so no header is set. The header gets the state code as text in the
    /// property named by OnGetcUF and the version in the one named by OnGetversaoDados, and it is
    /// then assigned to the proxy property named by OnGetCabecMsgValue. For example,
    /// CChamaWebService_cte with state 35 creates cteCabecMsg and assigns it to cteCabecMsgValue.
    /// </summary>
    private void SetWebServiceCabecMsg(object obj, string sVersaoDados_CabecMsg, int iUF_CabecMsg)
    {
        object oCabecMsg;

        ushort iUF = (ushort)iUF_CabecMsg;
        if (!string.IsNullOrEmpty(OnGetCabecMsg(iUF)))
        {
            var oType = obj.GetType();
            oCabecMsg = m_Assembly.CreateInstance(OnGetCabecMsg(iUF));
            var oTypeCabecMsg = oCabecMsg.GetType();
            // The state code is sent as decimal text; for example, 35 becomes "35".
            object[] oParam = new object[] { Convert.ToString(iUF_CabecMsg) };
            oTypeCabecMsg.InvokeMember(OnGetcUF(), System.Reflection.BindingFlags.SetProperty, null, oCabecMsg, oParam);
            object[] oParam1 = new object[] { sVersaoDados_CabecMsg };
            oTypeCabecMsg.InvokeMember(OnGetversaoDados(), System.Reflection.BindingFlags.SetProperty, null, oCabecMsg, oParam1);
            object[] oParam2 = new object[] { oCabecMsg };
            oType.InvokeMember(OnGetCabecMsgValue(iUF), System.Reflection.BindingFlags.SetProperty, null, obj, oParam2);
        }
    }

    /// <summary>
    /// The base version returns null, which Executar counts as a successful result; subclasses that
    /// call without a WSDL file override it.
    /// </summary>
    protected virtual XmlNode OnChamarStatico(string sVersaoDados_CabecMsg, int iUF_CabecMsg, XmlNode xmlDadoscMsg)
    {
        return null;
    }

    /// <summary>
    /// This name and the one from OnGetFuncao are used only on the WSDL path; null is passed on as
    /// is to CreateInstance or InvokeMember, so a subclass used with a WSDL file has to override
    /// both.
    /// </summary>
    protected virtual string OnGetServiceName(string sVersaoDados_CabecMsg, ushort iUF)
    {
        return null;
    }

    protected virtual string OnGetFuncao(string sVersaoDados_CabecMsg, ushort iUF)
    {
        return null;
    }

    protected virtual string OnGetCabecMsg(ushort iUF)
    {
        return null;
    }

    protected virtual string OnGetCabecMsgValue(ushort iUF)
    {
        return null;
    }

    /// <summary>
    /// Used verbatim as a property name on the header class; override it when the WSDL spells the
    /// property differently, and likewise for OnGetversaoDados.
    /// </summary>
    protected virtual string OnGetcUF()
    {
        return "cUF";
    }

    protected virtual string OnGetversaoDados()
    {
        return "versaoDados";
    }

    /// <summary>
    /// Loads the client certificate from the parameter bytes and password on every call and keeps
    /// its private key in the machine key set rather than the user's.
    /// </summary>
    protected virtual X509Certificate2 OnGetCertificate()
    {
        return new X509Certificate2(m_param.m_CertificadoData, m_param.m_sSenha, X509KeyStorageFlags.MachineKeySet);
    }

    /// <summary>
    /// The endpoint is the configured URL with no address headers.
    /// </summary>
    protected virtual EndpointAddress OnGetEndpointAddress()
    {
        AddressHeader[] headers;
        headers = new AddressHeader[] { };

        return new EndpointAddress(m_param.m_UrlWebService, headers);
    }

    /// <summary>
    /// Builds a binding for SOAP 1.2 messages as UTF-8 text over HTTPS that requires a client
    /// certificate and uses the process default proxy.
    /// </summary>
    protected virtual CustomBinding OnGetCustomBinding()
    {
        var oCustomBinding = new System.ServiceModel.Channels.CustomBinding();

        var httpsBinding = new HttpsTransportBindingElement();
        httpsBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
        httpsBinding.ManualAddressing= false;
        httpsBinding.MaxBufferPoolSize = 524288L;
        // Responses are limited to 512000 bytes, and a larger message makes the call fail.
        httpsBinding.MaxReceivedMessageSize = 512000L;
        httpsBinding.AllowCookies = false;
        httpsBinding.BypassProxyOnLocal = false;
        httpsBinding.DecompressionEnabled = true;
        httpsBinding.KeepAliveEnabled = true;
        httpsBinding.MaxBufferSize = 512000;
        httpsBinding.Realm = string.Empty;
        httpsBinding.TransferMode = TransferMode.Buffered;
        httpsBinding.UnsafeConnectionNtlmAuthentication = false;
        httpsBinding.UseDefaultWebProxy = true;
        httpsBinding.RequireClientCertificate = true;

        // Set message encoding
        var oTextEncoding = new TextMessageEncodingBindingElement();
        {
            oTextEncoding.MessageVersion = MessageVersion.Soap12;
            oTextEncoding.WriteEncoding = System.Text.Encoding.UTF8;
        }

        // The encoder is added before the transport because a custom binding needs its transport
        // element last.
        oCustomBinding.Elements.Add(oTextEncoding);
        oCustomBinding.Elements.Add(httpsBinding);

        if (m_param.m_iTimeOut > 0u && m_param.m_iTimeOut <= 3600000u)
        {
            {
                // One tick is 100 ns, so milliseconds times 10000 gives ticks; for example, 30000
                // ms becomes 300000000 ticks, or 30 seconds. All four timeouts get the same span,
                // and outside 1 to 3600000 the binding's defaults stay.
                var oTimeSpan = new TimeSpan((long)(m_param.m_iTimeOut * (double)10000));
                oCustomBinding.OpenTimeout = oTimeSpan;
                oCustomBinding.CloseTimeout = oTimeSpan;
                oCustomBinding.ReceiveTimeout = oTimeSpan;
                oCustomBinding.SendTimeout = oTimeSpan;
            }
        }

        return oCustomBinding;
    }
}
