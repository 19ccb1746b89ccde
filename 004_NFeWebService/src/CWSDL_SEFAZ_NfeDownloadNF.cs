/*
 * Sends an nfeDownloadNF request through one of six generated WCF clients and returns the reply
 * node. When m_cAmbiente is 1 the _Pro_ namespaces are used, and for any other value the _Hom_
 * ones. Within either environment, iUF 43 goes to the _RS_ SOAP 1.2 client, iUF 15, 21, 22, 24 or
 * 32 goes to the _SVAN_ client, and every other value goes to the _AN_ client. Each branch follows
 * the same steps: it builds the client from the inherited binding and endpoint, builds a header,
 * attaches the certificate, fills cUF and versaoDados, and then makes one call.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;

internal class CWSDL_SEFAZ_NfeDownloadNF : CWSDL_SEFAZ_WCF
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
				// Only this client type takes the header by ref. The header may be rewritten by
				// the call, but it is not read afterwards.
				nflwcf.NfeDownloadNF_Pro_RS.NfeDownloadNFSoap12Client nfeDownloadNFSoap12Client = new nflwcf.NfeDownloadNF_Pro_RS.NfeDownloadNFSoap12Client(GetCustomBinding(), GetEndpointAddress());
				nflwcf.NfeDownloadNF_Pro_RS.nfeCabecMsg nfeCabecMsgRS = new nflwcf.NfeDownloadNF_Pro_RS.nfeCabecMsg();
				// The certificate must be set before the call, because the channel opens on the
				// first call and its credentials are fixed from then on.
				nfeDownloadNFSoap12Client.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
				nfeCabecMsgRS.cUF = Convert.ToString(43);
				nfeCabecMsgRS.versaoDados = sVersaoDados;
				result = nfeDownloadNFSoap12Client.nfeDownloadNF(ref nfeCabecMsgRS, xmlDadoscMsg);
			}
			else
			{
				// For example, iUF 21 matches a listed case and uses _SVAN_, while iUF 23 matches
				// none and falls to default, which uses _AN_.
				switch (iUF)
				{
				case 15:
				case 21:
				case 22:
				case 24:
				case 32:
				{
					nflwcf.NfeDownloadNF_Pro_SVAN.NfeDownloadNFSoapClient nfeDownloadNFSoapClient = new nflwcf.NfeDownloadNF_Pro_SVAN.NfeDownloadNFSoapClient(GetCustomBinding(), GetEndpointAddress());
					nflwcf.NfeDownloadNF_Pro_SVAN.nfeCabecMsg nfeCabecMsg2 = new nflwcf.NfeDownloadNF_Pro_SVAN.nfeCabecMsg();
					nfeDownloadNFSoapClient.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
					// cUF is iUF as decimal text, so 32 becomes "32".
					nfeCabecMsg2.cUF = Convert.ToString(iUF);
					nfeCabecMsg2.versaoDados = sVersaoDados;
					result = nfeDownloadNFSoapClient.nfeDownloadNF(nfeCabecMsg2, xmlDadoscMsg);
					break;
				}
				// The default case also catches zero, negative or unknown codes. It sends them as
				// they are, and any rejection comes from the service.
				default:
				{
					nflwcf.NfeDownloadNF_Pro_AN.NfeDownloadNFSoapClient nfeDownloadNFSoapClient2 = new nflwcf.NfeDownloadNF_Pro_AN.NfeDownloadNFSoapClient(GetCustomBinding(), GetEndpointAddress());
					nflwcf.NfeDownloadNF_Pro_AN.nfeCabecMsg nfeCabecMsg3 = new nflwcf.NfeDownloadNF_Pro_AN.nfeCabecMsg();
					nfeDownloadNFSoapClient2.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
					nfeCabecMsg3.cUF = Convert.ToString(iUF);
					nfeCabecMsg3.versaoDados = sVersaoDados;
					result = nfeDownloadNFSoapClient2.nfeDownloadNF(nfeCabecMsg3, xmlDadoscMsg);
					break;
				}
				}
			}
		}
		else if (iUF == 43)
		{
			nflwcf.NfeDownloadNF_Hom_RS.NfeDownloadNFSoap12Client nfeDownloadNFSoap12Client2 = new nflwcf.NfeDownloadNF_Hom_RS.NfeDownloadNFSoap12Client(GetCustomBinding(), GetEndpointAddress());
			nflwcf.NfeDownloadNF_Hom_RS.nfeCabecMsg nfeCabecMsgRS2 = new nflwcf.NfeDownloadNF_Hom_RS.nfeCabecMsg();
			nfeDownloadNFSoap12Client2.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
			nfeCabecMsgRS2.cUF = Convert.ToString(43);
			nfeCabecMsgRS2.versaoDados = sVersaoDados;
			result = nfeDownloadNFSoap12Client2.nfeDownloadNF(ref nfeCabecMsgRS2, xmlDadoscMsg);
		}
		else
		{
			// This case list repeats the one in the _Pro_ switch. If only one of them is edited,
			// the same iUF will route to different services in the two environments.
			switch (iUF)
			{
			case 15:
			case 21:
			case 22:
			case 24:
			case 32:
			{
				nflwcf.NfeDownloadNF_Hom_SVAN.NfeDownloadNFSoapClient nfeDownloadNFSoapClient3 = new nflwcf.NfeDownloadNF_Hom_SVAN.NfeDownloadNFSoapClient(GetCustomBinding(), GetEndpointAddress());
				nflwcf.NfeDownloadNF_Hom_SVAN.nfeCabecMsg nfeCabecMsg4 = new nflwcf.NfeDownloadNF_Hom_SVAN.nfeCabecMsg();
				nfeDownloadNFSoapClient3.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
				nfeCabecMsg4.cUF = Convert.ToString(iUF);
				nfeCabecMsg4.versaoDados = sVersaoDados;
				// Exceptions from the call are not caught here and go straight to the caller.
				result = nfeDownloadNFSoapClient3.nfeDownloadNF(nfeCabecMsg4, xmlDadoscMsg);
				break;
			}
			default:
			{
				nflwcf.NfeDownloadNF_Hom_AN.NfeDownloadNFSoapClient nfeDownloadNFSoapClient4 = new nflwcf.NfeDownloadNF_Hom_AN.NfeDownloadNFSoapClient(GetCustomBinding(), GetEndpointAddress());
				nflwcf.NfeDownloadNF_Hom_AN.nfeCabecMsg nfeCabecMsg = new nflwcf.NfeDownloadNF_Hom_AN.nfeCabecMsg();
				nfeDownloadNFSoapClient4.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
				nfeCabecMsg.cUF = Convert.ToString(iUF);
				nfeCabecMsg.versaoDados = sVersaoDados;
				result = nfeDownloadNFSoapClient4.nfeDownloadNF(nfeCabecMsg, xmlDadoscMsg);
				break;
			}
			}
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// base.Dispose always runs, because it sits in the finally block; Destruir is empty.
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
