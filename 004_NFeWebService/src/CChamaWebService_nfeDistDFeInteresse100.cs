/*
 * Names the NFeDistribuicaoDFe service and its nfeDistDFeInteresse operation, and makes no static
 * call.
 */
using System.Web;
using System.Windows.Forms;
using System.Xml;

internal class CChamaWebService_nfeDistDFeInteresse100 : CChamaWebService_nfe
{
	public CChamaWebService_nfeDistDFeInteresse100(CChamaWebServiceParam param) : base(param) {}

	protected override XmlNode OnChamarStatico(string sVersaoDados_CabecMsg, int iUF_CabecMsg, XmlNode xmlDadoscMsg)
	{
		return null;
	}

	protected override string OnGetServiceName(string sVersaoDados_CabecMsg, ushort iUF)
	{
		return "NFeDistribuicaoDFe";
	}

	protected override string OnGetFuncao(string sVersaoDados_CabecMsg, ushort iUF)
	{
		return "nfeDistDFeInteresse";
	}

	/// <summary>
	/// This hook and OnGetCabecMsgValue both return null for every UF, so no header name or value
	/// is supplied for this service.
	/// </summary>
	protected override string OnGetCabecMsg(ushort iUF)
	{
		return null;
	}

	protected override string OnGetCabecMsgValue(ushort iUF)
	{
		return null;
	}
}
