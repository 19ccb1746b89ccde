/*
 * Calls the NFe protocol consultation through one of four generated WCF clients and supplies the
 * service and operation names for it. OnChamarStatico chooses the Pro or Hom clients by
 * m_param.m_cAmbiente and the SCAN or SP clients by m_param.m_ltpSEFAZ. It takes the binding,
 * endpoint and certificate from the base-class hooks. OnGetServiceName and OnGetFuncao test the
 * same condition, so their results switch together.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Xml;

internal class CChamaWebService_nfeConsultaNF300 : CChamaWebService_nfe
{
	public CChamaWebService_nfeConsultaNF300(CChamaWebServiceParam param) : base(param) {}

	protected override XmlNode OnChamarStatico(string sVersaoDados_CabecMsg, int iUF_CabecMsg, XmlNode xmlDadoscMsg)
	{
		CChamaWebServiceParam param = m_param;

		if (param.m_cAmbiente == 1)
		{
			// An m_ltpSEFAZ of 3 selects the SCAN client. The SCAN client is the plain Soap client
			// type and takes the header by value, while the SP clients below are Soap12 and take
			// it by ref.
			if (param.m_ltpSEFAZ == 3u)
			{
				var clienteSCAN = new nflwcf.NfeConsultaProtocolo_Pro_SCAN.NfeConsulta2SoapClient(OnGetCustomBinding(), OnGetEndpointAddress());
				var cabecalhoSCAN = new nflwcf.NfeConsultaProtocolo_Pro_SCAN.nfeCabecMsg();
				clienteSCAN.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
				cabecalhoSCAN.cUF = Convert.ToString(iUF_CabecMsg);
				cabecalhoSCAN.versaoDados = sVersaoDados_CabecMsg;
				return clienteSCAN.nfeConsultaNF2(cabecalhoSCAN, xmlDadoscMsg);
			}

			var clienteSP = new nflwcf.NfeConsultaProtocolo_Pro_SP.NfeConsulta2Soap12Client(OnGetCustomBinding(), OnGetEndpointAddress());
			var cabecalhoSP = new nflwcf.NfeConsultaProtocolo_Pro_SP.nfeCabecMsg();
			clienteSP.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
			cabecalhoSP.cUF = Convert.ToString(iUF_CabecMsg);
			cabecalhoSP.versaoDados = sVersaoDados_CabecMsg;
			return clienteSP.nfeConsultaNF2(ref cabecalhoSP, xmlDadoscMsg);
		}

		if (param.m_ltpSEFAZ == 3u)
		{
			var clienteHomSCAN = new nflwcf.NfeConsultaProtocolo_Hom_SCAN.NfeConsulta2SoapClient(OnGetCustomBinding(), OnGetEndpointAddress());
			var cabecalhoHomSCAN = new nflwcf.NfeConsultaProtocolo_Hom_SCAN.nfeCabecMsg();
			clienteHomSCAN.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
			cabecalhoHomSCAN.cUF = Convert.ToString(iUF_CabecMsg);
			cabecalhoHomSCAN.versaoDados = sVersaoDados_CabecMsg;
			return clienteHomSCAN.nfeConsultaNF2(cabecalhoHomSCAN, xmlDadoscMsg);
		}

		var clienteHomSP = new nflwcf.NfeConsultaProtocolo_Hom_SP.NfeConsulta2Soap12Client(OnGetCustomBinding(), OnGetEndpointAddress());
		var cabecalhoHomSP = new nflwcf.NfeConsultaProtocolo_Hom_SP.nfeCabecMsg();
		clienteHomSP.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
		cabecalhoHomSP.cUF = Convert.ToString(iUF_CabecMsg);
		cabecalhoHomSP.versaoDados = sVersaoDados_CabecMsg;
		return clienteHomSP.nfeConsultaNF2(ref cabecalhoHomSP, xmlDadoscMsg);
	}

	protected override string OnGetServiceName(string sVersaoDados_CabecMsg, ushort iUF)
	{
		// The && chain stops early, so StartsWith runs only when m_ltpSEFAZ is 0 and the UF is 41
		// or 29. Example: UF 41 with "3.10" gives "NfeConsulta3", UF 29 with "3.10" gives
		// "NfeConsulta", and UF 41 with "2.00" gives "NfeConsulta2".
		if (m_param.m_ltpSEFAZ == 0u && (iUF == 41 || iUF == 29) && sVersaoDados_CabecMsg.StartsWith("3"))
		{
			return iUF == 41 ? "NfeConsulta3" : "NfeConsulta";
		}
		return "NfeConsulta2";
	}

	protected override string OnGetFuncao(string sVersaoDados_CabecMsg, ushort iUF)
	{
		// Both UF 41 and UF 29 map to "nfeConsultaNF" here, even though their service names
		// differ.
		if (m_param.m_ltpSEFAZ == 0u && (iUF == 41 || iUF == 29) && sVersaoDados_CabecMsg.StartsWith("3"))
		{
			return "nfeConsultaNF";
		}
		return "nfeConsultaNF2";
	}
}
