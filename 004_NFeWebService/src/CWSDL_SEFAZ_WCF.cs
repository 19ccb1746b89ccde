/*
 * Calls a SEFAZ SOAP 1.2 service over https with a client certificate. Chamar sets the
 * process-wide ServicePointManager and proxy settings before each attempt, calls OnChamar, and
 * restores the saved values from CVariaveisPublicasOriginais after every attempt, whether it
 * succeeded or failed. Subclasses supply the service name and operation through OnGetServiceName
 * and OnGetFuncao, or override OnChamar entirely. The binding, endpoint and certificate come from
 * the instance's URI, timeout and PFX bytes and password.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using RENLELIO;

/// <summary>
/// Base of the tax authority's WCF services called with a client certificate (SOAP 1.2 over https).
/// Chamar makes the call with the retries and the save/restore of the process-wide settings that
/// CChamaWebService.Executar does; the default OnChamar is an untyped client in the namespace
/// http://www.portalfiscal.inf.br/nfe/wsdl/{OnGetServiceName} with operation OnGetFuncao.
/// </summary>
internal abstract class CWSDL_SEFAZ_WCF : CWSDL_SEFAZ
{
	/// <summary>
	/// The environment code, exposed unchanged through m_Ambiente.
	/// </summary>
	protected sbyte m_cAmbiente;

	public sbyte m_Ambiente
	{
		get { return m_cAmbiente; }
		set { m_cAmbiente = value; }
	}

	/// <summary>
	/// Returns the reply node of the first attempt that succeeds; when the attempt count is zero or
	/// less the loop never runs and null is returned.
	/// </summary>
	public XmlNode Chamar(string sVersaoDados, int iUF, XmlNode xmlDadoscMsg)
	{
		for (int tentativa = 0; tentativa < m_iQuantidadeTentativas; tentativa++)
		{
			try
			{
				// The server check is replaced only when the flag is set, but it is reset in
				// finally in every case.
				if (m_bIgnorar_ServerCertificate)
					ServicePointManager.ServerCertificateValidationCallback = Module1.ValidarCertificadoServidor;
				ServicePointManager.SecurityProtocol = m_ProtocoloDeSeguranca;
				ServicePointManager.Expect100Continue = m_Expect100Continue;
				ServicePointManager.MaxServicePointIdleTime = m_MaxServicePointIdleTime;
				ServicePointManager.MaxServicePoints = m_MaxServicePoints;
				// The proxy is set only when a server name is given; otherwise the default proxy
				// in effect stays.
				if (!string.IsNullOrEmpty(m_sProxyServer))
				{
					WebRequest.DefaultWebProxy = new WebProxy(m_sProxyServer, m_iProxyPort);
					WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(m_sProxyServer_Usuario, m_sProxyServer_Senha, m_sProxyServer_Dominio);
				}
				// Returning from inside try still runs finally, so the settings are restored on
				// success too.
				return OnChamar(sVersaoDados, iUF, xmlDadoscMsg);
			}
			catch (Exception)
			{
				// The last attempt's exception goes to the caller; earlier ones are swallowed.
				if (tentativa + 1 >= m_iQuantidadeTentativas)
					throw;
				// One second between attempts; with 3 attempts a failing call takes at least two
				// seconds before it throws.
				Thread.Sleep(1000);
			}
			finally
			{
				// Restored after each attempt, so settings changed elsewhere in the process
				// between calls are overwritten with the saved originals.
				ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
				ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
				ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
				ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
				WebRequest.DefaultWebProxy = CVariaveisPublicasOriginais.DefaultWebProxy;
			}
		}
		// Reached only when m_iQuantidadeTentativas is zero or negative.
		return null;
	}

	protected virtual XmlNode OnChamar(string sVersaoDados, int iUF, XmlNode xmlDadoscMsg)
	{
		// The namespace ends with OnGetServiceName's result; the base returns null, so a subclass
		// that keeps this OnChamar must override it and OnGetFuncao.
		var cliente = new nflwcf.ClienteSoap<nflwcf.IChamadaSoap>(GetCustomBinding(), GetEndpointAddress(), "http://www.portalfiscal.inf.br/nfe/wsdl/" + OnGetServiceName((ushort)iUF));
		cliente.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
		return cliente.Chamar(OnGetFuncao(), "nfeCabecMsg", new nflwcf.CabecMsg { cUF = Convert.ToString(iUF), versaoDados = sVersaoDados }, xmlDadoscMsg);
	}

	protected virtual string OnGetServiceName(ushort iUF)
	{
		return null;
	}

	protected virtual string OnGetFuncao()
	{
		return null;
	}

	protected X509Certificate2 GetCertificate()
	{
		// A new certificate object is loaded from the stored PFX bytes for every call, with the
		// key placed in the machine key store.
		return new X509Certificate2(m_CertificadoData, m_sSenha, X509KeyStorageFlags.MachineKeySet);
	}

	protected EndpointAddress GetEndpointAddress()
	{
		return new EndpointAddress(m_sURI);
	}

	protected CustomBinding GetCustomBinding()
	{
		var binding = new CustomBinding();
		binding.Elements.Add(new TextMessageEncodingBindingElement { MessageVersion = MessageVersion.Soap12, WriteEncoding = System.Text.Encoding.UTF8 });
		// Replies larger than 512000 bytes are refused by the transport.
		binding.Elements.Add(new HttpsTransportBindingElement { RequireClientCertificate = true, MaxReceivedMessageSize = 512000L, MaxBufferSize = 512000 });
		// m_iTimeOut is in milliseconds; only 1 ms to one hour is applied, any other value keeps
		// the binding's defaults.
		if (m_iTimeOut > 0 && m_iTimeOut <= 3600000)
		{
			// One millisecond is 10000 ticks, so 30000 gives a 30-second timeout for open, send,
			// receive and close.
			var tempo = new TimeSpan(m_iTimeOut * 10000L);
			binding.OpenTimeout = tempo;
			binding.SendTimeout = tempo;
			binding.ReceiveTimeout = tempo;
			binding.CloseTimeout = tempo;
		}
		return binding;
	}
}
