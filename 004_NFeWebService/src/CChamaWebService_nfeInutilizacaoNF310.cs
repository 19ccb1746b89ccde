/*
 * Chooses the service and operation names for the inutilização call from m_param.m_ltpSEFAZ, the
 * UF and the data version.
 */
using System;
using System.Web;
using System.Windows.Forms;

internal class CChamaWebService_nfeInutilizacaoNF310 : CChamaWebService_nfe
{
	public CChamaWebService_nfeInutilizacaoNF310(CChamaWebServiceParam param) : base(param) {}

	protected override string OnGetServiceName(string sVersaoDados_CabecMsg, ushort iUF)
	{
		// Example: m_ltpSEFAZ 0, UF 29 and version "3.10" give "NfeInutilizacao" and
		// "nfeInutilizacaoNF". Any case outside this condition gets the names ending in 2.
		if (m_param.m_ltpSEFAZ == 0u && (iUF == 41 || iUF == 29) && sVersaoDados_CabecMsg.StartsWith("3"))
		{
			return iUF == 41 ? "NfeInutilizacao3" : "NfeInutilizacao";
		}
		return "NfeInutilizacao2";
	}

	protected override string OnGetFuncao(string sVersaoDados_CabecMsg, ushort iUF)
	{
		if (m_param.m_ltpSEFAZ == 0u && (iUF == 41 || iUF == 29) && sVersaoDados_CabecMsg.StartsWith("3"))
		{
			return "nfeInutilizacaoNF";
		}
		return "nfeInutilizacaoNF2";
	}
}
