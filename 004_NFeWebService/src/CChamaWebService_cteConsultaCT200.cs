/*
 * Calls the cteConsultaCT operation through one of four generated WCF SOAP 1.2 clients and returns
 * the XmlNode answer. OnChamarStatico picks the client by two fields of the shared m_param:
 * m_cAmbiente decides between the Pro and Hom clients, and m_ltpSEFAZ decides between SVC_RS and
 * SVC_SP. Each branch takes its binding, endpoint and client certificate from the base-class hooks
 * OnGetCustomBinding, OnGetEndpointAddress and OnGetCertificate. It then fills a cteCabecMsg
 * header with the UF and data version before calling cteConsultaCT. OnGetServiceName and
 * OnGetFuncao return fixed names for every UF and version.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Xml;

internal class CChamaWebService_cteConsultaCT200 : CChamaWebService_cte
{
	public CChamaWebService_cteConsultaCT200(CChamaWebServiceParam param) : base(param) {}

	protected override XmlNode OnChamarStatico(string sVersaoDados_CabecMsg, int iUF_CabecMsg, XmlNode xmlDadoscMsg)
	{
		CChamaWebServiceParam param = m_param;

		// Only an m_cAmbiente of exactly 1 reaches the Pro clients; any other value falls through
		// to the Hom clients below.
		if (param.m_cAmbiente == 1)
		{
			// When m_ltpSEFAZ is 7 the SVC_RS client is used; every other value uses SVC_SP.
			if (param.m_ltpSEFAZ == 7u)
			{
				var clienteRS = new nflwcf.CteConsultaProtocolo200_Pro_SVC_RS.CteConsultaSoap12Client(OnGetCustomBinding(), OnGetEndpointAddress());
				var cabecalhoRS = new nflwcf.CteConsultaProtocolo200_Pro_SVC_RS.cteCabecMsg();
				clienteRS.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
				// The integer UF is written as decimal text, e.g. 43 becomes "43". The header is
				// passed by ref, so the call can replace it.
				cabecalhoRS.cUF = Convert.ToString(iUF_CabecMsg);
				cabecalhoRS.versaoDados = sVersaoDados_CabecMsg;
				return clienteRS.cteConsultaCT(ref cabecalhoRS, xmlDadoscMsg);
			}

			var clienteSP = new nflwcf.CteConsultaProtocolo200_Pro_SVC_SP.CteConsultaSoap12Client(OnGetCustomBinding(), OnGetEndpointAddress());
			var cabecalhoSP = new nflwcf.CteConsultaProtocolo200_Pro_SVC_SP.cteCabecMsg();
			clienteSP.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
			cabecalhoSP.cUF = Convert.ToString(iUF_CabecMsg);
			cabecalhoSP.versaoDados = sVersaoDados_CabecMsg;
			return clienteSP.cteConsultaCT(ref cabecalhoSP, xmlDadoscMsg);
		}

		if (param.m_ltpSEFAZ == 7u)
		{
			var clienteHomRS = new nflwcf.CteConsultaProtocolo200_Hom_SVC_RS.CteConsultaSoap12Client(OnGetCustomBinding(), OnGetEndpointAddress());
			var cabecalhoHomRS = new nflwcf.CteConsultaProtocolo200_Hom_SVC_RS.cteCabecMsg();
			clienteHomRS.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
			cabecalhoHomRS.cUF = Convert.ToString(iUF_CabecMsg);
			cabecalhoHomRS.versaoDados = sVersaoDados_CabecMsg;
			return clienteHomRS.cteConsultaCT(ref cabecalhoHomRS, xmlDadoscMsg);
		}

		var clienteHomSP = new nflwcf.CteConsultaProtocolo200_Hom_SVC_SP.CteConsultaSoap12Client(OnGetCustomBinding(), OnGetEndpointAddress());
		var cabecalhoHomSP = new nflwcf.CteConsultaProtocolo200_Hom_SVC_SP.cteCabecMsg();
		clienteHomSP.ClientCredentials.ClientCertificate.Certificate = OnGetCertificate();
		cabecalhoHomSP.cUF = Convert.ToString(iUF_CabecMsg);
		cabecalhoHomSP.versaoDados = sVersaoDados_CabecMsg;
		return clienteHomSP.cteConsultaCT(ref cabecalhoHomSP, xmlDadoscMsg);
	}

	protected override string OnGetServiceName(string sVersaoDados_CabecMsg, ushort iUF)
	{
		return "CteConsulta";
	}

	protected override string OnGetFuncao(string sVersaoDados_CabecMsg, ushort iUF)
	{
		return "cteConsultaCT";
	}
}
