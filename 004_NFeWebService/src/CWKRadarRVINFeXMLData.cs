using System;
using System.IO;
using System.Xml;

/// <summary>
/// One RVI NF-e request file found by the emission monitor: the file, its document, the index of the
/// branch (filial) it belongs to and its batch id (idLote).
/// </summary>
internal class CWKRadarRVINFeXMLData : IDisposable
{
    public FileInfo m_fi;
    public XmlDocument m_xmlDoc;
    public int m_iIndiceFilial;
    public string m_idLote;

    public void Dispose()
    {
        m_fi = null;
        m_xmlDoc = null;
    }
}
