/// <summary>
/// Names the header class nfeCabecMsg and the proxy property nfeCabecMsgValue, the same for every
/// state code.
/// </summary>
internal class CChamaWebService_nfe : CChamaWebService
{
    public CChamaWebService_nfe(CChamaWebServiceParam param) : base(param)
    {
    }

    protected override string OnGetCabecMsg(ushort iUF)
    {
        return "nfeCabecMsg";
    }

    protected override string OnGetCabecMsgValue(ushort iUF)
    {
        return "nfeCabecMsgValue";
    }
}
