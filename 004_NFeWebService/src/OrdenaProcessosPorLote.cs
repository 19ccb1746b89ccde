// Ordena Lotes Retorno (retOrd por idLote):
internal class OrdenaProcessosPorLote : System.Collections.Generic.IComparer<CWKRadarRVINFeXMLData>
{
    public virtual int Compare(CWKRadarRVINFeXMLData x, CWKRadarRVINFeXMLData y)
    {
        System.UInt64 idLoteX;
        System.UInt64 idLoteY;
        // Both lot ids are converted to UInt64, so the order is numeric and ascending; lot 9
        // against lot 10 returns -1, and equal ids return 0.
        idLoteX = System.Convert.ToUInt64(x.m_idLote);
        idLoteY = System.Convert.ToUInt64(y.m_idLote);
        if (idLoteX < idLoteY)
            return -1;
        else if (idLoteX > idLoteY)
            return 1;
        else
            return 0;
    }
}
