/*
 * Calls the NFe service-status operation through one of four generated WCF clients and supplies
 * its service and operation names. OnChamarStatico reads m_param: an m_cAmbiente of 1 picks the
 * Pro clients and an m_ltpSEFAZ of 3 picks SCAN over SP. Each client gets its binding, endpoint
 * and certificate from the base-class hooks, and a header holding the UF text and the data
 * version.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Xml;

internal class CChamaWebService_nfeStatusServicoNF300 : CChamaWebService_nfe
{
	public CChamaWebService_nfeStatusServicoNF300(CChamaWebServiceParam param) : base(param) {}

	protected override XmlNode OnChamarStatico(string sVersaoDados_CabecMsg, int iUF_CabecMsg, XmlNode xmlDadoscMsg)
	{
		CChamaWebServiceParam param = m_param;

		if (param.m_cAmbiente == 1)
		{
			// The SCAN clients take the header by value, while the SP Soap12 clients take it by
			// ref.
			if (param.m_ltpSEFAZ == 3u)
			{
				var clienteSCAN = new nflwcf.NfeStatusServico_Pro_SCAN.NfeStatusServico2SoapClient(OnGetCustomBinding(), OnGetEndpointAddress());
				var cabecalhoSCAN = new nflwcf.NfeStatusServico_Pro_SCAN.nfeCabecMsg();
				clienteSCAN.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
				cabecalhoSCAN.cUF = Convert.ToString(iUF_CabecMsg);
				cabecalhoSCAN.versaoDados = sVersaoDados_CabecMsg;
				return clienteSCAN.nfeStatusServicoNF2(cabecalhoSCAN, xmlDadoscMsg);
			}

			var clienteSP = new nflwcf.NfeStatusServico_Pro_SP.NfeStatusServico2Soap12Client(OnGetCustomBinding(), OnGetEndpointAddress());
			var cabecalhoSP = new nflwcf.NfeStatusServico_Pro_SP.nfeCabecMsg();
			clienteSP.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
			cabecalhoSP.cUF = Convert.ToString(iUF_CabecMsg);
			cabecalhoSP.versaoDados = sVersaoDados_CabecMsg;
			return clienteSP.nfeStatusServicoNF2(ref cabecalhoSP, xmlDadoscMsg);
		}

		// Every m_cAmbiente value other than 1 lands here, so any unexpected value is sent to the
		// Hom clients.
		if (param.m_ltpSEFAZ == 3u)
		{
			var clienteHomSCAN = new nflwcf.NfeStatusServico_Hom_SCAN.NfeStatusServico2SoapClient(OnGetCustomBinding(), OnGetEndpointAddress());
			var cabecalhoHomSCAN = new nflwcf.NfeStatusServico_Hom_SCAN.nfeCabecMsg();
			clienteHomSCAN.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
			cabecalhoHomSCAN.cUF = Convert.ToString(iUF_CabecMsg);
			cabecalhoHomSCAN.versaoDados = sVersaoDados_CabecMsg;
			return clienteHomSCAN.nfeStatusServicoNF2(cabecalhoHomSCAN, xmlDadoscMsg);
		}

		var clienteHomSP = new nflwcf.NfeStatusServico_Hom_SP.NfeStatusServico2Soap12Client(OnGetCustomBinding(), OnGetEndpointAddress());
		var cabecalhoHomSP = new nflwcf.NfeStatusServico_Hom_SP.nfeCabecMsg();
		clienteHomSP.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
		cabecalhoHomSP.cUF = Convert.ToString(iUF_CabecMsg);
		cabecalhoHomSP.versaoDados = sVersaoDados_CabecMsg;
		return clienteHomSP.nfeStatusServicoNF2(ref cabecalhoHomSP, xmlDadoscMsg);
	}

	protected override string OnGetServiceName(string sVersaoDados_CabecMsg, ushort iUF)
	{
		// Example: m_ltpSEFAZ 0, UF 41 and version "3.10" give "NfeStatusServico3". With
		// m_ltpSEFAZ 3 the result is "NfeStatusServico2" for any UF, and StartsWith is not
		// evaluated.
		if (m_param.m_ltpSEFAZ == 0u && (iUF == 41 || iUF == 29) && sVersaoDados_CabecMsg.StartsWith("3"))
		{
			return iUF == 41 ? "NfeStatusServico3" : "NfeStatusServico";
		}
		return "NfeStatusServico2";
	}

	protected override string OnGetFuncao(string sVersaoDados_CabecMsg, ushort iUF)
	{
		// This tests the same condition as OnGetServiceName, so the operation name always follows
		// the service name chosen there.
		if (m_param.m_ltpSEFAZ == 0u && (iUF == 41 || iUF == 29) && sVersaoDados_CabecMsg.StartsWith("3"))
		{
			return iUF == 41 ? "nfeStatusServicoNF" : "NfeStatusServicoNF";
		}
		return "nfeStatusServicoNF2";
	}
}
