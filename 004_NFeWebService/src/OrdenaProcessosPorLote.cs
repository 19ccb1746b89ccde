// Ordena Lotes Retorno (retOrd por idLote):
internal class OrdenaProcessosPorLote : System.Collections.Generic.IComparer<CWKRadarRVINFeXMLData>
{
    /// <summary>
    /// Sorts ascending by numeric idLote; a non-numeric or negative idLote makes Convert.ToUInt64
    /// throw.
    /// </summary>
    public virtual int Compare(CWKRadarRVINFeXMLData x, CWKRadarRVINFeXMLData y)
    {
        System.UInt64 n1;
        System.UInt64 n2;
        n1 = System.Convert.ToUInt64(x.m_idLote);
        n2 = System.Convert.ToUInt64(y.m_idLote);
        if (n1 < n2)
            return -1;
        else if (n1 > n2)
            return 1;
        else
            return 0;
    }
}
