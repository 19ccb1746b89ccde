/*
 * Builds time-stamped file paths under the connection's XML folder for saving requests and
 * responses. It also prints the current time with or without a UTC offset, gathers web-service
 * call settings, sorts an XML root element by name into a portal, type code, version, schema file
 * and tag to sign, and produces an enveloped XML signature. Get_TipoXML passes its type code to
 * Get_Namespace_De_Schema, so the two tables must change together when a type is added. The path
 * helpers share one naming scheme: a compact local-time stamp, a suffix naming the message, and
 * ".xml". AssinarXML works on its own copy of the node and returns only the Signature element,
 * leaving its insertion to the caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualC;
using nflwcf;
using System.IO;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Security.Cryptography.Xml;

internal partial class Module1
{
    /// <summary>
    /// Builds "&lt;m_sPathXML&gt;\&lt;stamp&gt;-&lt;NSU&gt;-ped-consNFeDest.xml". The stamp is
    /// local time formatted "yyy-MM-ddTHH:mm:ss" with colons and hyphens then stripped, which gives
    /// the shape yyyyMMddTHHmmss for four-digit years. For NSU 42 the file name ends in
    /// "-42-ped-consNFeDest.xml". Two calls in the same second with the same NSU return the same
    /// path.
    /// </summary>
    internal static string GetArquivoPedConsNFeDest(CConexaoWebServiceNFeBase c, long NSU)
    {
        DateTime now = DateTime.Now;
        // 'T' is not a DateTime format specifier, so it is copied as a letter and stays between
        // the date digits and the time digits after the strip below.
        string str2 = now.ToString("yyy-MM-ddTHH:mm:ss");
        string str = "";
        // Path.Combine inserts a directory separator between the folder and the stamp when needed.
        // The remaining pieces are plain string concatenation onto the file name.
        string path1 = Path.Combine(c.@m_sPathXML, str2.Replace(":", str).Replace("-", str));
        string path2 = path1 + "-";
        long num = NSU;
        string path3 = path2 + num.ToString();
        string path4 = path3 + "-ped-consNFeDest";
        return path4 + ".xml";
    }
    /// <summary>
    /// Uses the same stamp and NSU scheme as GetArquivoPedConsNFeDest, with "-consNFeDest" as the
    /// suffix. A request name and a response name from the same second therefore differ only by the
    /// "-ped" part.
    /// </summary>
    internal static string GetArquivoConsNFeDest(CConexaoWebServiceNFeBase c, long NSU)
    {
        DateTime now = DateTime.Now;
        string str2 = now.ToString("yyy-MM-ddTHH:mm:ss");
        string str = "";
        string path1 = Path.Combine(c.@m_sPathXML, str2.Replace(":", str).Replace("-", str));
        string path2 = path1 + "-";
        long num = NSU;
        string path3 = path2 + num.ToString();
        string path4 = path3 + "-consNFeDest";
        return path4 + ".xml";
    }
    /// <summary>
    /// Name is "&lt;stamp&gt;-ped-downloadNFe-&lt;access key&gt;.xml". The key comes after the
    /// suffix, while the NSU in the consNFeDest names comes before it. The key is concatenated
    /// unchanged, so any path characters in it become part of the file path.
    /// </summary>
    internal static string GetArquivoPedDownloadNFe(CConexaoWebServiceNFeBase c, string sChaveAcesso)
    {
        DateTime now = DateTime.Now;
        string str2 = now.ToString("yyy-MM-ddTHH:mm:ss");
        string str = "";
        string path1 = Path.Combine(c.@m_sPathXML, str2.Replace(":", str).Replace("-", str));
        string path2 = path1 + "-ped-downloadNFe-";
        string path3 = path2 + sChaveAcesso;
        return path3 + ".xml";
    }
    /// <summary>
    /// Response counterpart of GetArquivoPedDownloadNFe: "&lt;stamp&gt;-retDownloadNFe-&lt;access
    /// key&gt;.xml".
    /// </summary>
    internal static string GetArquivoRetDownloadNFe(CConexaoWebServiceNFeBase c, string sChaveAcesso)
    {
        DateTime now = DateTime.Now;
        string str2 = now.ToString("yyy-MM-ddTHH:mm:ss");
        string str = "";
        string path1 = Path.Combine(c.@m_sPathXML, str2.Replace(":", str).Replace("-", str));
        string path2 = path1 + "-retDownloadNFe-";
        string path3 = path2 + sChaveAcesso;
        return path3 + ".xml";
    }
    /// <summary>
    /// Stamp plus "-ped-sta-CTe.xml". The name has no key or number, so all calls within one second
    /// map to one path.
    /// </summary>
    internal static string GetArquivoPedStaCTe(CConexaoWebServiceNFeBase c)
    {
        DateTime now = DateTime.Now;
        string str2 = now.ToString("yyy-MM-ddTHH:mm:ss");
        string str = "";
        string path1 = Path.Combine(c.@m_sPathXML, str2.Replace(":", str).Replace("-", str));
        string path2 = path1 + "-ped-sta-CTe";
        return path2 + ".xml";
    }
    /// <summary>
    /// Stamp plus "-sta-CTe.xml", the response name paired with GetArquivoPedStaCTe.
    /// </summary>
    internal static string GetArquivoStaCTe(CConexaoWebServiceNFeBase c)
    {
        DateTime now = DateTime.Now;
        string str2 = now.ToString("yyy-MM-ddTHH:mm:ss");
        string str = "";
        string path1 = Path.Combine(c.@m_sPathXML, str2.Replace(":", str).Replace("-", str));
        string path2 = path1 + "-sta-CTe";
        return path2 + ".xml";
    }
    /// <summary>
    /// Has no time stamp: the name is the access key plus "-ped-sit-CTe.xml". Repeated queries for
    /// one key therefore resolve to the same path every time.
    /// </summary>
    internal static string GetArquivoPedSitCTe(CConexaoWebServiceNFeBase c, string sChaveAcesso)
    {
        string path = Path.Combine(c.@m_sPathXML, sChaveAcesso);
        return path + "-ped-sit-CTe" + ".xml";
    }
    /// <summary>
    /// Same key-only scheme as GetArquivoPedSitCTe, with "-sit-CTe.xml" as the suffix.
    /// </summary>
    internal static string GetArquivoSitCTe(CConexaoWebServiceNFeBase c, string sChaveAcesso)
    {
        string path = Path.Combine(c.@m_sPathXML, sChaveAcesso);
        return path + "-sit-CTe" + ".xml";
    }
    /// <summary>
    /// Returns the current local time as text. With bUTC false, no offset is added. With bUTC true,
    /// an offset suffix is added: either "-03:00" on the time in Brasília or the machine's own offset.
    /// </summary>
    internal static string GetDataHoraAtual(bool bUTC, bool bHorarioBrasilia)
    {
        string str;
        TimeSpan span;
        DateTime now = DateTime.Now;
        if (bUTC)
        {
            if (bHorarioBrasilia)
            {
                // string.Format with no arguments and no braces returns the pattern unchanged.
                // The clock is converted to that zone (UTC-3) before it is printed with its suffix.
                object[] args = new object[0];
                // Inside a DateTime custom format, ':' is the culture's time separator, so the
                // invariant culture keeps it a colon.
                return now.ToUniversalTime().AddHours(-3).ToString(string.Format("yyy-MM-ddTHH:mm:ss-03:00", args), System.Globalization.CultureInfo.InvariantCulture);
            }
            // This is the offset of the machine's zone at this moment, so any daylight-saving
            // shift in effect now is included.
            span = TimeZone.CurrentTimeZone.GetUtcOffset(now);
            // A zero offset counts as non-negative and prints as "+00:00".
            if (span.Ticks < ((long)0))
            {
                str = "-";
            }
            else
            {
                str = "+";
            }
            // string.Format first builds the DateTime pattern: {1} is the sign and {0:hh\:mm} is
            // the offset's hours and minutes. A custom TimeSpan format prints no sign, which is
            // why the sign is worked out separately above. For an offset of -3 hours the pattern
            // becomes "yyy-MM-ddTHH:mm:ss-03:00"; for +5:30 it ends in "+05:30".
            return now.ToString(string.Format("yyy-MM-ddTHH:mm:ss{1}{0:hh\\:mm}", span, str), System.Globalization.CultureInfo.InvariantCulture);
        }
        // Without bUTC the local clock is printed with no zone information, and bHorarioBrasilia
        // has no effect on this path.
        return now.ToString("yyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Stamp plus "-distDFeInt.xml", with nothing else to tell names from the same second apart.
    /// </summary>
    internal static string GetArquivoDistDFeInt(CConexaoWebServiceNFeBase c)
    {
        DateTime now = DateTime.Now;
        string str2 = now.ToString("yyy-MM-ddTHH:mm:ss");
        string str = "";
        string path1 = Path.Combine(c.@m_sPathXML, str2.Replace(":", str).Replace("-", str));
        string path2 = path1 + "-distDFeInt";
        return path2 + ".xml";
    }
    /// <summary>
    /// Response counterpart of GetArquivoDistDFeInt: stamp plus "-retDistDFeInt.xml".
    /// </summary>
    internal static string GetArquivoRetDistDFeInt(CConexaoWebServiceNFeBase c)
    {
        DateTime now = DateTime.Now;
        string str2 = now.ToString("yyy-MM-ddTHH:mm:ss");
        string str = "";
        string path1 = Path.Combine(c.@m_sPathXML, str2.Replace(":", str).Replace("-", str));
        string path2 = path1 + "-retDistDFeInt";
        return path2 + ".xml";
    }
    /// <summary>
    /// Packs the WSDL registry entry and the service endpoint into one CChamaWebServiceParam. Each
    /// flag is on only when its stored byte equals exactly 1; any other value, including other
    /// non-zero values, reads as off. cAmbiente and ltpSEFAZ pass through unchanged.
    /// </summary>
    internal static CChamaWebServiceParam CriarChamaWebServiceParam(CConexaoWebServiceNFeBase c, CNFE_WebService webService, ref tagREG_REG_WSDL_CFG_NFSNFEPS pRegWSDL, sbyte cAmbiente, uint ltpSEFAZ)
    {
        bool flag;
        bool flag2 = ((sbyte)pRegWSDL.@bUsarComplementoSSL == 1);
        if (((sbyte)pRegWSDL.@bForceSoap12) == 1)
        {
            flag = true;
        }
        else
        {
            flag = false;
        }
        string str = null;
        if (!string.IsNullOrEmpty(webService.m_WSDL))
        {
            // The WSDL file name is resolved against the messages folder. A null or empty m_WSDL
            // leaves the path null in the parameter object.
            str = System.IO.Path.Combine(c.@m_sPathMsg, webService.m_WSDL);
        }
        // Argument order matters: the SOAP 1.2 flag goes before the SSL-complement flag. new Uri
        // throws on a null or relative m_Endereco, so a missing endpoint fails here, before any
        // call is made. ulProxyPort is narrowed to ushort, and ulVersao and ulTimeOut to uint.
        return new CChamaWebServiceParam(str, flag, flag2, GetCertificado(c, ref pRegWSDL), pRegWSDL.@sServicoSEFAZ, (uint)pRegWSDL.@ulVersao, pRegWSDL.@sCidadeUF, pRegWSDL.@sCidade, pRegWSDL.@sUF, pRegWSDL.@sProxy, (ushort)pRegWSDL.@ulProxyPort, new Uri(webService.m_Endereco), (uint)pRegWSDL.@ulTimeOut, cAmbiente, ltpSEFAZ);
    }
    /// <summary>
    /// Removes from this one element, not its children, each attribute with prefix "xmlns" or "xsi"
    /// (compared case-insensitively) whose value differs, case-insensitively, from Namespace. A
    /// default declaration written xmlns="..." has an empty prefix and is never touched.
    /// </summary>
    internal static void RemoverNamespacesInvalidos(CConexaoWebServiceNFeBase c, XmlElement xmlElement, string Namespace)
    {
        XmlAttribute xmlAttribute;
        int index;
        XmlAttributeCollection attributeCollection = xmlElement.Attributes;
        index = 0;
        // With no attributes the do-while is skipped, so the empty collection is never indexed.
        if (((int)0) < attributeCollection.Count)
        {
            do
            {
                xmlAttribute = attributeCollection[index];
                if (xmlAttribute != null)
                {
                    // Example: with Namespace set to the NFe portal URI, an xmlns:xsi declaring
                    // another URI and an xsi:schemaLocation value are both removed, while a plain
                    // versao attribute is kept.
                    if ((string.Compare(xmlAttribute.Prefix, "xmlns", true) == 0) || (string.Compare(xmlAttribute.Prefix, "xsi", true) == 0))
                    {
                        if (string.Compare(xmlAttribute.Value, Namespace, true) != 0)
                        {
                            xmlElement.Attributes.Remove(xmlAttribute);
                            // Removing an attribute shifts the later ones down. Setting the index
                            // to -1 lets the increment below restart the scan at 0. The loop
                            // condition rereads Count on each pass, so the loop ends only after a
                            // full pass removes nothing.
                            index = (-1);
                        }
                    }
                }
                index += 1;
            }
            while (index < ((int)attributeCollection.Count));
        }
    }
    /// <summary>
    /// Sorts a root element by its case-sensitive name. Each known name sets m_iPortal (0 for
    /// cabecMsg, 1 for NFe-portal messages, 2 for CTe), a type code, m_Versao and m_ArquivoEsquema
    /// as "&lt;schema&gt;_v&lt;versao&gt;.xsd". Signed document kinds also set m_TagParaAssinar to
    /// the child element to be signed. Example: &lt;enviNFe versao="4.00"&gt; gives portal 1, type
    /// 2, schema "enviNFe_v4.00.xsd" and no tag. A name that matches no branch leaves the new
    /// object as constructed, apart from the namespace set at the end.
    /// </summary>
    internal static CNFE_TipoXML Get_TipoXML(CConexaoWebServiceNFeBase c, XmlElement xmlElement)
    {
        XmlAttribute xmlAttribute;
        XmlNode xmlNode;
        int num;
        CNFE_TipoXML cnfe_tipoxml = new CNFE_TipoXML();
        // Any failure, such as a missing "versao" attribute or a non-numeric event code, returns
        // an unidentified type (0), whatever was set before it, so the caller reports it.
        try
        {
            String strName = xmlElement.Name;
            if (string.Compare(strName, "enviNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 2;
                // The NFe-portal branches read "versao" directly. If it is absent, the indexer
                // yields null, .Value throws, and the catch resets the whole result.
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("enviNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "nfeProc") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 16;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("procNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "procCancNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 19;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("procCancNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "procInutNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 20;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("procInutNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "NFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 17;
                // For NFe the version is taken from the infNFe child, not from the root. A missing
                // infNFe also ends in the catch.
                cnfe_tipoxml.m_Versao = xmlElement["infNFe"].Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("nfe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                cnfe_tipoxml.m_TagParaAssinar = "infNFe";
            }
            else if (string.Compare(strName, "cancNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 6;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("cancNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                cnfe_tipoxml.m_TagParaAssinar = "infCanc";
            }
            else if (string.Compare(strName, "inutNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 8;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("inutNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                cnfe_tipoxml.m_TagParaAssinar = "infInut";
            }
            else if (string.Compare(strName, "consSitNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 10;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("consSitNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "consReciNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 4;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("consReciNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "consStatServ") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 12;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("consStatServ_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "ConsCad") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 14;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("consCad_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retConsCad") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 15;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retconsCad_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "cabecMsg") == 0)
            {
                cnfe_tipoxml.m_iPortal = 0;
                cnfe_tipoxml.m_iTipo = 1;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("cabecMsg_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retCancNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 7;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retCancNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retConsReciNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 5;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retConsReciNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retConsSitNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 11;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retConsSitNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retConsStatServ") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 13;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retConsStatServ_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retEnviNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 3;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retEnviNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retInutNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 9;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retInutNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "envDPEC") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 21;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("envDPEC_v{0}.xsd", cnfe_tipoxml.m_Versao);
                cnfe_tipoxml.m_TagParaAssinar = "infDPEC";
            }
            else if (string.Compare(strName, "retDPEC") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 22;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retDPEC_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "consDPEC") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 23;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("consDPEC_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retConsDPEC") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 24;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retConsDPEC_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "envEvento") == 0)
            {
                // The element's position decides its type. An envEvento nested in retConsSitNFe is
                // classed like that response (type 11). At document level ParentNode is the
                // XmlDocument itself, named "#document", so the element takes the event-code path.
                // Only a detached element, whose parent is null, gets no type at all.
                xmlNode = xmlElement.ParentNode;
                if (xmlNode != null)
                {
                    strName = xmlNode.Name;
                    if (string.Compare(strName, "retConsSitNFe") == 0)
                    {
                        cnfe_tipoxml.m_iPortal = 1;
                        cnfe_tipoxml.m_iTipo = 11;
                        cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                        cnfe_tipoxml.m_ArquivoEsquema = string.Format("retConsSitNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                    }
                    else
                    {
                        strName = null;
                        string namespaceURI = "http://www.portalfiscal.inf.br/nfe";
                        // The tpEvento text picks the event schema. An absent or empty code counts
                        // as 0 and is treated like 110110. Codes other than 110110, 110111 and the
                        // four 2102xx values set nothing here. Non-numeric text makes
                        // Convert.ToInt32 throw, and the catch then resets the result.
                        XmlNode node1 = SelecionarNo(xmlElement.OwnerDocument, xmlElement, "NFe", namespaceURI, "/descendant::NFe:tpEvento");
                        if (node1 != null)
                        {
                            strName = node1.InnerText;
                        }
                        num = 0;
                        if (!string.IsNullOrEmpty(strName))
                        {
                            num = System.Convert.ToInt32(strName);
                        }
                        if ((num == 110110) || (num == 0))
                        {
                            cnfe_tipoxml.m_iPortal = 1;
                            cnfe_tipoxml.m_iTipo = 25;
                            cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                            cnfe_tipoxml.m_ArquivoEsquema = string.Format("envCCe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                            cnfe_tipoxml.m_TagParaAssinar = "infEvento";
                        }
                        else if (num == 110111)
                        {
                            cnfe_tipoxml.m_iPortal = 1;
                            cnfe_tipoxml.m_iTipo = 29;
                            cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                            cnfe_tipoxml.m_ArquivoEsquema = string.Format("envEventoCancNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                            cnfe_tipoxml.m_TagParaAssinar = "infEvento";
                        }
                        else if ((num == 210200) || (num == 210210) || (num == 210220) || (num == 210240))
                        {
                            cnfe_tipoxml.m_iPortal = 1;
                            cnfe_tipoxml.m_iTipo = 31;
                            cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                            cnfe_tipoxml.m_ArquivoEsquema = string.Format("envConfRecebto_v{0}.xsd", cnfe_tipoxml.m_Versao);
                            cnfe_tipoxml.m_TagParaAssinar = "infEvento";
                        }
                    }
                }
            }
            else if (string.Compare(strName, "retEnvEvento") == 0)
            {
                // Mirrors the envEvento branch with response type codes 26, 30 and 32, and sets no
                // tag to sign. The same parent check sends a retEnvEvento nested in retConsSitNFe
                // to type 11.
                XmlNode node2 = xmlElement.ParentNode;
                if (node2 != null)
                {
                    strName = node2.Name;
                    if (string.Compare(strName, "retConsSitNFe") == 0)
                    {
                        cnfe_tipoxml.m_iPortal = 1;
                        cnfe_tipoxml.m_iTipo = 11;
                        cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                        cnfe_tipoxml.m_ArquivoEsquema = string.Format("retConsSitNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                    }
                    else
                    {
                        strName = null;
                        string namespaceURI = "http://www.portalfiscal.inf.br/nfe";
                        XmlNode node1 = SelecionarNo(xmlElement.OwnerDocument, xmlElement, "NFe", namespaceURI, "/descendant::NFe:tpEvento");
                        if (node1 != null)
                        {
                            strName = node1.InnerText;
                        }
                        num = 0;
                        if (!string.IsNullOrEmpty(strName))
                        {
                            num = System.Convert.ToInt32(strName);
                        }
                        if ((num == 110110) || (num == 0))
                        {
                            cnfe_tipoxml.m_iPortal = 1;
                            cnfe_tipoxml.m_iTipo = 26;
                            cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                            cnfe_tipoxml.m_ArquivoEsquema = string.Format("retEnvCCe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                        }
                        else if (num == 110111)
                        {
                            cnfe_tipoxml.m_iPortal = 1;
                            cnfe_tipoxml.m_iTipo = 30;
                            cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                            cnfe_tipoxml.m_ArquivoEsquema = string.Format("retEnvEventoCancNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                        }
                        else if ((num == 210200) || (num == 210210) || (num == 210220) || (num == 210240))
                        {
                            cnfe_tipoxml.m_iPortal = 1;
                            cnfe_tipoxml.m_iTipo = 32;
                            cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                            cnfe_tipoxml.m_ArquivoEsquema = string.Format("retEnvConfRecebto_v{0}.xsd", cnfe_tipoxml.m_Versao);
                        }
                    }
                }
            }
            else if (string.Compare(strName, "procEventoNFe") == 0)
            {
                // Here the text goes straight to Convert.ToInt32. Empty text throws
                // FormatException and lands in the catch, while a missing tpEvento node leaves num
                // at 0 and selects the 110110 schema.
                num = 0;
                XmlNode node3 = SelecionarNo(xmlElement.OwnerDocument, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:tpEvento");
                if (node3 != null)
                {
                    num = System.Convert.ToInt32(node3.InnerText);
                }
                if ((num == 110110) || (num == 0))
                {
                    cnfe_tipoxml.m_iPortal = 1;
                    cnfe_tipoxml.m_iTipo = 27;
                    cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                    cnfe_tipoxml.m_ArquivoEsquema = string.Format("procCCeNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                }
                else if (num == 110111)
                {
                    cnfe_tipoxml.m_iPortal = 1;
                    cnfe_tipoxml.m_iTipo = 28;
                    cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                    cnfe_tipoxml.m_ArquivoEsquema = string.Format("procEventoCancNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
                }
                else if ((num == 210200) || (num == 210210) || (num == 210220) || (num == 210240))
                {
                    cnfe_tipoxml.m_iPortal = 1;
                    cnfe_tipoxml.m_iTipo = 32;
                    cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                    cnfe_tipoxml.m_ArquivoEsquema = string.Format("retEnvConfRecebto_v{0}.xsd", cnfe_tipoxml.m_Versao);
                }
                else if (num == 610600)
                {
                    cnfe_tipoxml.m_iPortal = 1;
                    cnfe_tipoxml.m_iTipo = 43;
                    cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                }
                else
                {
                    cnfe_tipoxml.m_iPortal = 1;
                    cnfe_tipoxml.m_iTipo = 44;
                    cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                }
            }
            else if (string.Compare(strName, "consStatServCte") == 0)
            {
                // The CTe branches accept a missing or empty "versao" and fall back to "2.00". For
                // example, <CTe> without the attribute yields "cte_v2.00.xsd".
                cnfe_tipoxml.m_iPortal = 2;
                cnfe_tipoxml.m_iTipo = 33;
                xmlAttribute = xmlElement.Attributes["versao"];
                if ((xmlAttribute != null) && (!string.IsNullOrEmpty(xmlAttribute.Value)))
                {
                    cnfe_tipoxml.m_Versao = xmlAttribute.Value;
                }
                else
                {
                    cnfe_tipoxml.m_Versao = "2.00";
                }
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("consStatServCTe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retConsStatServCte") == 0)
            {
                cnfe_tipoxml.m_iPortal = 2;
                cnfe_tipoxml.m_iTipo = 34;
                xmlAttribute = xmlElement.Attributes["versao"];
                if ((xmlAttribute != null) && (!string.IsNullOrEmpty(xmlAttribute.Value)))
                {
                    cnfe_tipoxml.m_Versao = xmlAttribute.Value;
                }
                else
                {
                    cnfe_tipoxml.m_Versao = "2.00";
                }
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retconsStatServCTe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "cteProc") == 0)
            {
                cnfe_tipoxml.m_iPortal = 2;
                cnfe_tipoxml.m_iTipo = 35;
                xmlAttribute = xmlElement.Attributes["versao"];
                if ((xmlAttribute != null) && (!string.IsNullOrEmpty(xmlAttribute.Value)))
                {
                    cnfe_tipoxml.m_Versao = xmlAttribute.Value;
                }
                else
                {
                    cnfe_tipoxml.m_Versao = "2.00";
                }
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("procCTe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "CTe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 2;
                cnfe_tipoxml.m_iTipo = 36;
                xmlAttribute = xmlElement.Attributes["versao"];
                if ((xmlAttribute != null) && (!string.IsNullOrEmpty(xmlAttribute.Value)))
                {
                    cnfe_tipoxml.m_Versao = xmlAttribute.Value;
                }
                else
                {
                    cnfe_tipoxml.m_Versao = "2.00";
                }
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("cte_v{0}.xsd", cnfe_tipoxml.m_Versao);
                cnfe_tipoxml.m_TagParaAssinar = "infCte";
            }
            else if (string.Compare(strName, "consSitCTe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 2;
                cnfe_tipoxml.m_iTipo = 37;
                xmlAttribute = xmlElement.Attributes["versao"];
                if ((xmlAttribute != null) && (!string.IsNullOrEmpty(xmlAttribute.Value)))
                {
                    cnfe_tipoxml.m_Versao = xmlAttribute.Value;
                }
                else
                {
                    cnfe_tipoxml.m_Versao = "2.00";
                }
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("consSitCte_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retConsSitCTe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 2;
                cnfe_tipoxml.m_iTipo = 38;
                xmlAttribute = xmlElement.Attributes["versao"];
                if ((xmlAttribute != null) && (!string.IsNullOrEmpty(xmlAttribute.Value)))
                {
                    cnfe_tipoxml.m_Versao = xmlAttribute.Value;
                }
                else
                {
                    cnfe_tipoxml.m_Versao = "2.00";
                }
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retConsSitCte_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "consNFeDest") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 39;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("consNFeDest_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retConsNFeDest") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 40;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retConsNFeDest_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "downloadNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 41;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("downloadNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retDownloadNFe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 42;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retDownloadNFe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "procEventoCTe") == 0)
            {
                cnfe_tipoxml.m_iPortal = 2;
                cnfe_tipoxml.m_iTipo = 45;
                xmlAttribute = xmlElement.Attributes["versao"];
                if ((xmlAttribute != null) && (!string.IsNullOrEmpty(xmlAttribute.Value)))
                {
                    cnfe_tipoxml.m_Versao = xmlAttribute.Value;
                }
                else
                {
                    cnfe_tipoxml.m_Versao = "2.00";
                }
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("procEventoCTe_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "distDFeInt") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 46;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("distDFeInt_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            else if (string.Compare(strName, "retDistDFeInt") == 0)
            {
                cnfe_tipoxml.m_iPortal = 1;
                cnfe_tipoxml.m_iTipo = 47;
                cnfe_tipoxml.m_Versao = xmlElement.Attributes["versao"].Value;
                cnfe_tipoxml.m_ArquivoEsquema = string.Format("retDistDFeInt_v{0}.xsd", cnfe_tipoxml.m_Versao);
            }
            // Runs on every path that finishes without an exception, known name or not, so the
            // namespace always follows whatever value m_iTipo ended up with.
            cnfe_tipoxml.m_Namespace = Get_Namespace_De_Schema(c, cnfe_tipoxml.m_iTipo);
        }
        catch (Exception)
        {
            cnfe_tipoxml = new CNFE_TipoXML();
        }
        return cnfe_tipoxml;
    }
    /// <summary>
    /// Because of the subtraction, case k of the switch stands for type k+1. Types 1 and 28 give
    /// null, type 18 gives the XML-DSig namespace, and types 33–38 give the CTe portal namespace.
    /// Types 2–17, 19–27, 29–32 and 39–42 give the NFe portal namespace. Any other value gives
    /// null, including 0 and the codes 43–47 that Get_TipoXML assigns to unlisted events,
    /// procEventoCTe and the distribution messages.
    /// </summary>
    internal static string Get_Namespace_De_Schema(CConexaoWebServiceNFeBase c, int SchemaXML)
    {
        string str = null;
        switch ((SchemaXML - 1))
        {
            case 0:
                str = null;
                break;

            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            case 16:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
            case 25:
            case 26:
            case 28:
            case 29:
            case 30:
            case 31:
            case 38:
            case 39:
            case 40:
            case 41:
                str = "http://www.portalfiscal.inf.br/nfe";
                break;

            case 17:
                str = "http://www.w3.org/2000/09/xmldsig#";
                break;

            // Type 28 lands here and keeps the initial null.
            case 27:
                break;

            case 32:
            case 33:
            case 34:
            case 35:
            case 36:
            case 37:
                str = "http://www.portalfiscal.inf.br/cte";
                break;
        }
        return str;
    }
    /// <summary>
    /// Signs the element named by uri inside a separate copy of xml and returns the new Signature
    /// element. xml itself is read only through OuterXml and stays unchanged. The returned element
    /// belongs to a document other than the caller's, so the caller must import it before appending
    /// it.
    /// </summary>
    internal static XmlElement AssinarXML(CConexaoWebServiceNFeBase c, XmlNode xml, string uri, X509Certificate2 certificado)
    {
        XmlDocument doc = new XmlDocument();
        // Whitespace is kept so that the copy, and therefore the digest, matches the text as
        // written rather than a reformatted version of it.
        doc.PreserveWhitespace = true;
        doc.LoadXml(xml.OuterXml);
        // Exactly one element with this tag name is required; zero or several throw. The match is
        // on the qualified name, so an element written with a prefix would not count.
        if (doc.GetElementsByTagName(uri).Count != 1)
        {
            throw new Exception("nao tem nfe");
        }
        // Only a Signature that is a direct child of the root can be removed here; a deeper one
        // makes RemoveChild throw ArgumentException. A second Signature still present after the
        // removal trips the check below.
        XmlNode item = doc.GetElementsByTagName("Signature")[0];
        if (item != null)
        {
            doc.DocumentElement.RemoveChild(item);
        }
        if (doc.GetElementsByTagName("Signature").Count != 0)
        {
            throw new Exception("nfe ja foi assinada");
        }
        Reference reference = new Reference();
        XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("bk", "http://www.portalfiscal.inf.br/nfe");
        string sId;        
        // The query binds bk to the NFe portal namespace, so the Id is found only on an element in
        // that namespace. For uri "infNFe" the query reads "/descendant::bk:infNFe/@Id", and the
        // reference then becomes "#" plus that Id value.
        string pesquisa = "/descendant::bk:" + uri + "/@Id";
        XmlNode node2 = doc.SelectSingleNode(pesquisa, ns);
        if (node2 == null)
        {
            throw new Exception("falta uri");
        }
        sId = node2.Value.ToString();
        reference.Uri = "#" + sId;
        // The enveloped transform leaves the Signature element out of the digested content, so the
        // digest stays valid once the signature is placed in the document. C14N then canonicalizes
        // the content before hashing.
        reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
        reference.AddTransform(new XmlDsigC14NTransform());
        SignedXml signedXml = new SignedXml(doc);
        // The signing key is taken from the certificate, so the certificate must carry a private
        // key.
        signedXml.SigningKey = certificado.PrivateKey;
        signedXml.AddReference(reference);
        signedXml.ComputeSignature();
        // KeyInfo can be attached after ComputeSignature because SignedInfo does not reference it,
        // so it is not covered by the signature. GetXml still includes it, with the certificate in
        // X509Data.
        KeyInfo info = new KeyInfo();        
        info.AddClause(new KeyInfoX509Data(certificado));
        signedXml.KeyInfo = info;
        return signedXml.GetXml();        
    }
}
