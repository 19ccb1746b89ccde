/// <summary>
/// Supplies the names for the nfeAutorizacaoLote operation: the service is "NfeAutorizacao3" only
/// when m_ltpSEFAZ is 0 and the UF is 41, otherwise "NfeAutorizacao".
/// </summary>
internal class CChamaWebService_nfeAutorizacao310 : CChamaWebService_nfe
{
	public CChamaWebService_nfeAutorizacao310(CChamaWebServiceParam param) : base(param) {}

	protected override string OnGetServiceName(string sVersaoDados_CabecMsg, ushort iUF)
	{
		if (m_param.m_ltpSEFAZ == 0u && iUF == 41)
		{
			return "NfeAutorizacao3";
		}
		return "NfeAutorizacao";
	}

	protected override string OnGetFuncao(string sVersaoDados_CabecMsg, ushort iUF)
	{
		return "nfeAutorizacaoLote";
	}
}
