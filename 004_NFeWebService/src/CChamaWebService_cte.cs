internal class CChamaWebService_cte : CChamaWebService
{
    public CChamaWebService_cte(CChamaWebServiceParam param) : base(param)
    {
    }

    protected override string OnGetCabecMsg(ushort iUF)
    {
        string functionReturnValue;
        if (iUF == 50)
        {
            functionReturnValue = "CTeCabecMsg";
        }
        else
        {
            functionReturnValue = "cteCabecMsg";
        }

        return functionReturnValue;
    }

    protected override string OnGetCabecMsgValue(ushort iUF)
    {
        string functionReturnValue;
        if (iUF == 50)
        {
            functionReturnValue = "cteCabecMsg";
        }
        else
        {
            functionReturnValue = "cteCabecMsgValue";
        }

        return functionReturnValue;
    }
}
