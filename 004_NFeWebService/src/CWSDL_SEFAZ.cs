/*
 * Abstract base for web service clients. It holds connection settings behind read/write
 * properties: client certificate bytes and password, timeout, proxy server and credentials, URI,
 * attempt count, security protocol and service point limits. The properties apply no checks.
 * CompileAssembly turns an imported WSDL description into an assembly compiled at run time.
 * Dispose follows the usual pattern, with Dispose(bool) as the point to override.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Net;
using System.Reflection;
using System.Web.Services.Description;

internal abstract class CWSDL_SEFAZ : IDisposable {
	private bool m_bWSDLDinamico;
	private bool m_bIgnorarServerCertificate;
	private bool m_bExpect100Continue;
	private int m_iMaxServicePointIdleTime;
	private int m_iMaxServicePoints;
	private byte[] m_pCertificadoData;
	private string m_pSenha;
	private int m_nTimeOut;
	private string m_pProxyServer;
	private string m_pProxyServer_Usuario;
	private string m_pProxyServer_Senha;
	private string m_pProxyServer_Dominio;
	private int m_nProxyPort;
	private string m_pURI;
	private int m_nQuantidadeTentativas;
	private IWebProxy m_pAntDefaultWebProxy;
	private SecurityProtocolType m_eProtocoloDeSeguranca;

	// Construtor
	public CWSDL_SEFAZ() {
		// Defaults are a non-dynamic WSDL, one attempt and SSL 3. Expect100Continue and the two
		// service point values start from the static values in CVariaveisPublicasOriginais.
		m_bWSDLDinamico = false;
		m_nQuantidadeTentativas = 1;
		m_eProtocoloDeSeguranca = SecurityProtocolType.Ssl3;
		m_bExpect100Continue = RENLELIO.CVariaveisPublicasOriginais.Expect100Continue;
		m_iMaxServicePointIdleTime = RENLELIO.CVariaveisPublicasOriginais.MaxServicePointIdleTime;
		m_iMaxServicePoints = RENLELIO.CVariaveisPublicasOriginais.MaxServicePoints;
	}

	// Paranóia
	private void this_Paranoia() {
	}

	// 'Compila' em tempo de execução o arquivo WSDL do web service
	protected Assembly CompileAssembly(ServiceDescriptionImporter descriptionImporter) {
		// The importer writes the generated proxy types into this single namespace of a fresh
		// compile unit.
		CodeNamespace codeNamespace = new CodeNamespace();
		CodeCompileUnit codeUnit = new CodeCompileUnit();
		codeUnit.Namespaces.Add(codeNamespace);

		ServiceDescriptionImportWarnings importWarnings = descriptionImporter.Import(codeNamespace, codeUnit);
		// Any import warning at all is rejected like a failure, so the WSDL must import without a
		// single warning.
		if (importWarnings != 0) {
			throw new Exception("Invalid WSDL");
		}

		CodeDomProvider compiler = CodeDomProvider.CreateProvider("CSharp");
		// The generated code is compiled as C# against only these two assemblies, so code that
		// needs any other reference fails to compile here.
		string[] references = new string[] { "System.Web.Services.dll", "System.Xml.dll" };
		CompilerParameters parameters = new CompilerParameters(references);
		CompilerResults results = compiler.CompileAssemblyFromDom(parameters, codeUnit);

		// Every entry, warnings included, goes to the console, but only real errors stop the
		// method.
		foreach (CompilerError error in results.Errors) {
			Console.WriteLine(error);
		}
		if (results.Errors.HasErrors) {
			throw new Exception("Erro de compilação ao gerar o binario do WSDL");
		}

		return results.CompiledAssembly;
	}

	// Métodos públicos de acesso a membros
	public bool m_WSDLDinamico {
		get { return m_bWSDLDinamico; }
		set { m_bWSDLDinamico = value; }
	}

	public bool m_bIgnorar_ServerCertificate {
		get { return m_bIgnorarServerCertificate; }
		set { m_bIgnorarServerCertificate = value; }
	}

	public bool m_Expect100Continue {
		get { return m_bExpect100Continue; }
		set { m_bExpect100Continue = value; }
	}

	public int m_MaxServicePointIdleTime {
		get { return m_iMaxServicePointIdleTime; }
		set { m_iMaxServicePointIdleTime = value; }
	}

	public int m_MaxServicePoints {
		get { return m_iMaxServicePoints; }
		set { m_iMaxServicePoints = value; }
	}

	public byte[] m_CertificadoData {
		get { return m_pCertificadoData; }
		set { m_pCertificadoData = value; }
	}

	public string m_sSenha {
		get { return m_pSenha; }
		set { m_pSenha = value; }
	}

	public int m_iTimeOut {
		get { return m_nTimeOut; }
		set { m_nTimeOut = value; }
	}

	public string m_sProxyServer {
		get { return m_pProxyServer; }
		set { m_pProxyServer = value; }
	}

	public string m_sProxyServer_Usuario {
		get { return m_pProxyServer_Usuario; }
		set { m_pProxyServer_Usuario = value; }
	}

	public string m_sProxyServer_Senha {
		get { return m_pProxyServer_Senha; }
		set { m_pProxyServer_Senha = value; }
	}

	public string m_sProxyServer_Dominio {
		get { return m_pProxyServer_Dominio; }
		set { m_pProxyServer_Dominio = value; }
	}

	public int m_iProxyPort {
		get { return m_nProxyPort; }
		set { m_nProxyPort = value; }
	}

	public string m_sURI {
		get { return m_pURI; }
		set { m_pURI = value; }
	}

	public int m_iQuantidadeTentativas {
		get { return m_nQuantidadeTentativas; }
		set { m_nQuantidadeTentativas = value; }
	}

	/// <summary>
	/// This value is only stored and returned in this class.
	/// </summary>
	public IWebProxy m_AntDefaultWebProxy {
		get { return m_pAntDefaultWebProxy; }
		set { m_pAntDefaultWebProxy = value; }
	}

	public SecurityProtocolType m_ProtocoloDeSeguranca {
		get { return m_eProtocoloDeSeguranca; }
		set { m_eProtocoloDeSeguranca = value; }
	}

	// Métodos Virutais de .Net
	protected virtual void Dispose(bool bDisposing) {
		// With bDisposing true it calls this_Paranoia, which is empty; an override of this method
		// can add release work.
		if (bDisposing) {
			this_Paranoia();
		}
	}

	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
