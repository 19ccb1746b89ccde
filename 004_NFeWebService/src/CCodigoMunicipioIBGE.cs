/// <summary>The IBGE city code that keys the NFS-e connection map.</summary>
internal class CCodigoMunicipioIBGE
{
    internal enum CodigoMunicipioIBGE : int
    {
    }
}
