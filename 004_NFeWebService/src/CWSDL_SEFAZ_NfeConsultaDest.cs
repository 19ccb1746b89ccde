/*
 * Sends an nfeConsultaNFDest request through one of four generated WCF clients and returns the
 * reply node. OnChamar picks the client with two tests: m_cAmbiente equal to 1 selects the _Pro_
 * namespaces and any other value the _Hom_ ones, then iUF equal to 43 selects the _RS_ client and
 * any other value the _AN_ one. The binding, endpoint address and client certificate all come from
 * inherited getters, and the class keeps no state of its own.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;

internal class CWSDL_SEFAZ_NfeConsultaDest : CWSDL_SEFAZ_WCF
{
	private void Destruir()
	{
	}

	protected override XmlNode OnChamar(string sVersaoDados, int iUF, XmlNode xmlDadoscMsg)
	{
		XmlNode result;
		if (m_cAmbiente == 1)
		{
			if (iUF == 43)
			{
				// The 43 branch uses a SOAP 1.2 client whose operation takes the header by ref, so
				// the call may replace nfeCabecMsgRS; the header is not read afterwards.
				nflwcf.NfeConsultaDest_Pro_RS.NfeConsultaDestSoap12Client nfeConsultaDestSoap12Client = new nflwcf.NfeConsultaDest_Pro_RS.NfeConsultaDestSoap12Client(GetCustomBinding(), GetEndpointAddress());
				nflwcf.NfeConsultaDest_Pro_RS.nfeCabecMsg nfeCabecMsgRS = new nflwcf.NfeConsultaDest_Pro_RS.nfeCabecMsg();
				// The certificate is attached before the first call, because WCF client
				// credentials cannot be changed once the call has opened the channel.
				nfeConsultaDestSoap12Client.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
				// The literal 43 gives "43", the same text Convert.ToString(iUF) would give in
				// this branch.
				nfeCabecMsgRS.cUF = Convert.ToString(43);
				nfeCabecMsgRS.versaoDados = sVersaoDados;
				result = nfeConsultaDestSoap12Client.nfeConsultaNFDest(ref nfeCabecMsgRS, xmlDadoscMsg);
			}
			else
			{
				nflwcf.NfeConsultaDest_Pro_AN.NFeConsultaDestSoapClient nfeConsultaDestSoapClient = new nflwcf.NfeConsultaDest_Pro_AN.NFeConsultaDestSoapClient(GetCustomBinding(), GetEndpointAddress());
				nflwcf.NfeConsultaDest_Pro_AN.nfeCabecMsg nfeCabecMsg2 = new nflwcf.NfeConsultaDest_Pro_AN.nfeCabecMsg();
				nfeConsultaDestSoapClient.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
				// cUF carries the caller's iUF as decimal text, so an iUF of 35 is sent as "35".
				nfeCabecMsg2.cUF = Convert.ToString(iUF);
				nfeCabecMsg2.versaoDados = sVersaoDados;
				// Exceptions from the service call are not caught here and reach the caller of
				// OnChamar.
				result = nfeConsultaDestSoapClient.nfeConsultaNFDest(nfeCabecMsg2, xmlDadoscMsg);
			}
		}
		else if (iUF == 43)
		{
			nflwcf.NfeConsultaDest_Hom_RS.NfeConsultaDestSoap12Client nfeConsultaDestSoap12Client2 = new nflwcf.NfeConsultaDest_Hom_RS.NfeConsultaDestSoap12Client(GetCustomBinding(), GetEndpointAddress());
			nflwcf.NfeConsultaDest_Hom_RS.nfeCabecMsg nfeCabecMsgRS2 = new nflwcf.NfeConsultaDest_Hom_RS.nfeCabecMsg();
			nfeConsultaDestSoap12Client2.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
			nfeCabecMsgRS2.cUF = Convert.ToString(43);
			nfeCabecMsgRS2.versaoDados = sVersaoDados;
			result = nfeConsultaDestSoap12Client2.nfeConsultaNFDest(ref nfeCabecMsgRS2, xmlDadoscMsg);
		}
		else
		{
			nflwcf.NfeConsultaDest_Hom_AN.NFeConsultaDestSoapClient nfeConsultaDestSoapClient3 = new nflwcf.NfeConsultaDest_Hom_AN.NFeConsultaDestSoapClient(GetCustomBinding(), GetEndpointAddress());
			nflwcf.NfeConsultaDest_Hom_AN.nfeCabecMsg nfeCabecMsg = new nflwcf.NfeConsultaDest_Hom_AN.nfeCabecMsg();
			nfeConsultaDestSoapClient3.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
			nfeCabecMsg.cUF = Convert.ToString(iUF);
			nfeCabecMsg.versaoDados = sVersaoDados;
			result = nfeConsultaDestSoapClient3.nfeConsultaNFDest(nfeCabecMsg, xmlDadoscMsg);
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// With disposing true, the finally block runs base.Dispose(true) even if Destruir throws;
		// Destruir is empty, so the class itself releases nothing.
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
