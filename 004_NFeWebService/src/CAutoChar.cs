/// <summary>
/// Sequential struct of fixed 20-byte size whose copy construction and destruction through raw
/// pointers are both handed to NativeHelpers, which works on the memory behind them.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 20)]
internal struct CAutoChar
{
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe void CopyConstruct(CAutoChar* c, CAutoChar* e)
    {
        NativeHelpers.CAutoCharCopyConstruct(c, e);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe void Destroy(CAutoChar* c)
    {
        NativeHelpers.CAutoCharDestroy(c);
    }
}
