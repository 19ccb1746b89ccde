/// <summary>
/// Supplies the header class and proxy property names for the reflection path: state code 50 uses
/// class CTeCabecMsg in property cteCabecMsg, and every other code uses cteCabecMsg in
/// cteCabecMsgValue.
/// </summary>
internal class CChamaWebService_cte : CChamaWebService
{
    public CChamaWebService_cte(CChamaWebServiceParam param) : base(param)
    {
    }

    protected override string OnGetCabecMsg(ushort iUF)
    {
        string sNome;
        if (iUF == 50)
        {
            sNome = "CTeCabecMsg";
        }
        else
        {
            sNome = "cteCabecMsg";
        }

        return sNome;
    }

    protected override string OnGetCabecMsgValue(ushort iUF)
    {
        string sNome;
        if (iUF == 50)
        {
            sNome = "cteCabecMsg";
        }
        else
        {
            sNome = "cteCabecMsgValue";
        }

        return sNome;
    }
}
