/*
 * Calls two operations of a WCF FaturamentoClient, GuardaUtilizacaoNFe and GetStatusBloqueioNFe,
 * with retries. Both methods follow the same steps. On each attempt they set the process-wide
 * ServicePointManager and default proxy from instance fields, build a transport-secured
 * WSHttpBinding with an optional timeout, create a client for m_sURI, and make one call. The
 * finally block puts the saved values from CVariaveisPublicasOriginais back after every attempt,
 * whether it succeeded or failed. A failed attempt waits one second before the next one. The last
 * failure is rethrown.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Channels;
using RENLELIO;
using nflwcf.WKPortalFaturamento;

internal class CWSDL_WKPORTAL_Faturamento : CWSDL_SEFAZ
{
	public CWSDL_WKPORTAL_Faturamento()
	{
	}

	private void Destruir()
	{
	}

	public ResultadoGuardaUtilizacaoNFe GuardaUtilizacaoNFe(DadosUtilizacaoNFe DadosNFe)
	{
		WSHttpBinding wSHttpBinding = null;
		FaturamentoClient faturamentoClient = null;
		int num = 0;
		// The loop runs m_iQuantidadeTentativas times at most. If that value is zero or negative,
		// no attempt is made and the fallback return below is used.
		for (; num < m_iQuantidadeTentativas; num++)
		{
			try
			{
				// The callback is replaced only when the flag is set. The finally block restores
				// the saved callback either way.
				if (m_bIgnorar_ServerCertificate)
				{
					System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(Module1.ValidarCertificadoServidor);
				}
				// These settings belong to ServicePointManager, which is static, so they apply to
				// the whole process and not just this client.
				System.Net.ServicePointManager.SecurityProtocol = m_ProtocoloDeSeguranca;
				System.Net.ServicePointManager.Expect100Continue = m_Expect100Continue;
				System.Net.ServicePointManager.MaxServicePointIdleTime = m_MaxServicePointIdleTime;
				System.Net.ServicePointManager.MaxServicePoints = m_MaxServicePoints;
				// The proxy is installed only when a server name is set. The binding picks it up
				// through UseDefaultWebProxy.
				if (m_sProxyServer.Length > 0)
				{
					System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(m_sProxyServer, m_iProxyPort);
					System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(m_sProxyServer_Usuario, m_sProxyServer_Senha, m_sProxyServer_Dominio);
				}
				wSHttpBinding = null;
				wSHttpBinding = new WSHttpBinding();
				wSHttpBinding.UseDefaultWebProxy = true;
				// Transport mode secures the connection with HTTPS, and
				// HttpClientCredentialType.None means the client sends no HTTP credential.
				wSHttpBinding.Security.Mode = SecurityMode.Transport;
				wSHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
				// m_iTimeOut is in milliseconds and must be in the range 1 to 3600000 (one hour).
				// Outside that range the binding keeps its default timeouts.
				bool flag3 = m_iTimeOut > 0 && m_iTimeOut <= 3600000;
				if (flag3)
				{
					// One millisecond is 10000 ticks, so an m_iTimeOut of 30000 gives 300000000
					// ticks, which is 30 seconds. The long literal keeps the product from
					// overflowing an int.
					System.TimeSpan timeSpan = new System.TimeSpan(m_iTimeOut * 10000L);
					wSHttpBinding.SendTimeout = timeSpan;
					wSHttpBinding.CloseTimeout = timeSpan;
				}
				EndpointAddress remoteAddress = null;
				remoteAddress = new EndpointAddress(m_sURI);
				faturamentoClient = null;
				faturamentoClient = new FaturamentoClient(wSHttpBinding, remoteAddress);
				ResultadoGuardaUtilizacaoNFe result = faturamentoClient.GuardaUtilizacaoNFe(DadosNFe);
				// After a clean Close the field is set to null, so the Abort in finally is
				// skipped. On a failure the client stays non-null and is aborted.
				faturamentoClient.Close();
				faturamentoClient = null;
				return result;
			}
			catch (Exception)
			{
				// Example with 3 attempts: failures at num 0 and num 1 sleep and retry. A failure
				// at num 2 gives 3 >= 3 and is rethrown.
				bool flag3 = num + 1 >= m_iQuantidadeTentativas;
				if (flag3)
				{
					throw;
				}
				Thread.Sleep(1000);
			}
			finally
			{
				// This runs on every attempt, including the successful return. SecurityProtocol is
				// not among the restored values.
				System.Net.ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
				System.Net.ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
				System.Net.ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
				System.Net.ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
				System.Net.WebRequest.DefaultWebProxy = CVariaveisPublicasOriginais.DefaultWebProxy;
				if (faturamentoClient != null)
				{
					faturamentoClient.Abort();
				}
			}
		}
		// Reached only when the loop never runs, because every attempt either returns, retries or
		// throws. The value 1 is cast straight to the enum.
		return (ResultadoGuardaUtilizacaoNFe)1;
	}

	public StatusBloqueioNFe GetStatusBloqueioNFe(ParametrosBloqueioNFe DadosNFe)
	{
		WSHttpBinding wSHttpBinding = null;
		FaturamentoClient faturamentoClient = null;
		int num = 0;
		for (; num < m_iQuantidadeTentativas; num++)
		{
			try
			{
				if (m_bIgnorar_ServerCertificate)
				{
					System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(Module1.ValidarCertificadoServidor);
				}
				System.Net.ServicePointManager.SecurityProtocol = m_ProtocoloDeSeguranca;
				System.Net.ServicePointManager.Expect100Continue = m_Expect100Continue;
				System.Net.ServicePointManager.MaxServicePointIdleTime = m_MaxServicePointIdleTime;
				System.Net.ServicePointManager.MaxServicePoints = m_MaxServicePoints;
				if (m_sProxyServer.Length > 0)
				{
					System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(m_sProxyServer, m_iProxyPort);
					System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(m_sProxyServer_Usuario, m_sProxyServer_Senha, m_sProxyServer_Dominio);
				}
				wSHttpBinding = null;
				wSHttpBinding = new WSHttpBinding();
				wSHttpBinding.UseDefaultWebProxy = true;
				wSHttpBinding.Security.Mode = SecurityMode.Transport;
				wSHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
				bool flag3 = m_iTimeOut > 0 && m_iTimeOut <= 3600000;
				if (flag3)
				{
					System.TimeSpan timeSpan = new System.TimeSpan(m_iTimeOut * 10000L);
					wSHttpBinding.SendTimeout = timeSpan;
					wSHttpBinding.CloseTimeout = timeSpan;
				}
				EndpointAddress remoteAddress = null;
				remoteAddress = new EndpointAddress(m_sURI);
				faturamentoClient = null;
				faturamentoClient = new FaturamentoClient(wSHttpBinding, remoteAddress);
				StatusBloqueioNFe result = faturamentoClient.GetStatusBloqueioNFe(DadosNFe);
				faturamentoClient.Close();
				faturamentoClient = null;
				return result;
			}
			catch (Exception)
			{
				bool flag3 = num + 1 >= m_iQuantidadeTentativas;
				if (flag3)
				{
					throw;
				}
				Thread.Sleep(1000);
			}
			finally
			{
				System.Net.ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
				System.Net.ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
				System.Net.ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
				System.Net.ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
				System.Net.WebRequest.DefaultWebProxy = CVariaveisPublicasOriginais.DefaultWebProxy;
				if (faturamentoClient != null)
				{
					faturamentoClient.Abort();
				}
			}
		}
		// Like the other method, this is reached only when m_iQuantidadeTentativas is zero or
		// less, and the caller gets null.
		return null;
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// When disposing is true, base.Dispose(true) still runs if Destruir throws, because it is
		// in the finally block. Destruir is empty.
		if (disposing)
		{
			try
			{
				Destruir();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
	}
}
