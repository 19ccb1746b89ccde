/// <summary>
/// Names the NfeRetAutorizacao service: when m_ltpSEFAZ is 0 and the UF is 41, the names are
/// "NfeRetAutorizacao3" and "nfeRetAutorizacao"; otherwise they are "NfeRetAutorizacao" and
/// "nfeRetAutorizacaoLote".
/// </summary>
internal class CChamaWebService_nfeRetAutorizacao310 : CChamaWebService_nfe
{
	public CChamaWebService_nfeRetAutorizacao310(CChamaWebServiceParam param) : base(param) {}

	protected override string OnGetServiceName(string sVersaoDados_CabecMsg, ushort iUF)
	{
		if (m_param.m_ltpSEFAZ == 0u && iUF == 41)
		{
			return "NfeRetAutorizacao3";
		}
		return "NfeRetAutorizacao";
	}

	protected override string OnGetFuncao(string sVersaoDados_CabecMsg, ushort iUF)
	{
		if (m_param.m_ltpSEFAZ == 0u && iUF == 41)
		{
			return "nfeRetAutorizacao";
		}
		return "nfeRetAutorizacaoLote";
	}
}
