/*
 * Gives fixed service and operation names for the cadastro query, whatever the UF or data version.
 */
using System.Web;
using System.Windows.Forms;
using System.Xml;

internal class CChamaWebService_nfeConsultaCadastro200 : CChamaWebService_nfe
{
	public CChamaWebService_nfeConsultaCadastro200(CChamaWebServiceParam param) : base(param) {}

	/// <summary>
	/// Builds no client and returns null for every UF, version and message.
	/// </summary>
	protected override XmlNode OnChamarStatico(string sVersaoDados_CabecMsg, int iUF_CabecMsg, XmlNode xmlDadoscMsg)
	{
		return null;
	}

	protected override string OnGetServiceName(string sVersaoDados_CabecMsg, ushort iUF)
	{
		return "CadConsultaCadastro2";
	}

	protected override string OnGetFuncao(string sVersaoDados_CabecMsg, ushort iUF)
	{
		return "consultaCadastro2";
	}
}
