/// <summary>
/// Holds one XML document with SEFAZ sends, returns and execution control, and builds standalone
/// fiscal documents from it. The document comes from either constructor or SetXMLNFe, as an
/// existing XmlDocument or parsed from a native character string, and every other method reads that
/// shared field. The Get methods return the first EnviosSefaz, RetornosSefaz or ControleExecucao
/// element. The Monta methods copy the whole document, extract the NFe or a retConsSitNFe, or pair
/// a sent element with its return inside a new nfeProc, procCancNFe, procInutNFe or procEventoNFe
/// wrapper, each loaded into a new whitespace-preserving XmlDocument; when a required part is
/// missing they throw.
/// </summary>
internal class WKRVINFeDocument { 
//Arquivo em XML de Resultado/Visão/Informação/Erro 
protected System.Xml.XmlDocument m_docWKRadarRVINFe;

public WKRVINFeDocument(System.Xml.XmlDocument docWKRadarRVINFe) {
m_docWKRadarRVINFe = docWKRadarRVINFe;
}

/// <summary>
/// Builds a string from the null-terminated sbyte pointer and parses it; malformed text makes
/// LoadXml throw.
/// </summary>
public unsafe WKRVINFeDocument(sbyte* pcWKRadarRVINFe) {
m_docWKRadarRVINFe = new System.Xml.XmlDocument();
m_docWKRadarRVINFe.LoadXml(new string(pcWKRadarRVINFe));
}

public void SetXMLNFe(System.Xml.XmlDocument docWKRadarRVINFe) {
m_docWKRadarRVINFe = docWKRadarRVINFe;
}

public unsafe void SetXMLNFe(sbyte* pcWKRadarRVINFe) {
// The field is replaced before parsing, so if LoadXml throws, the previous document is already
// gone and an empty one remains.
m_docWKRadarRVINFe = new System.Xml.XmlDocument();
m_docWKRadarRVINFe.LoadXml(new string(pcWKRadarRVINFe));
}

public System.Xml.XmlNode GetNodeEnviosSefaz() {
// XmlNodeList.Item returns null for an out-of-range index, so with no EnviosSefaz element the
// caller gets null.
System.Xml.XmlNodeList nodeList = m_docWKRadarRVINFe.GetElementsByTagName("EnviosSefaz");
if  (nodeList != null) {
 return  nodeList.Item(0);
}
return null;
}

public System.Xml.XmlNode GetNodeRetornosSefaz() {
System.Xml.XmlNodeList nodeList = m_docWKRadarRVINFe.GetElementsByTagName("RetornosSefaz");
if  (nodeList != null) {
 return  nodeList.Item(0);
}
return null;
}

public System.Xml.XmlNode GetNodeControleExecucao() {
System.Xml.XmlNodeList nodeList = m_docWKRadarRVINFe.GetElementsByTagName("ControleExecucao");
if  (nodeList != null) {
 return  nodeList.Item(0);
}
return null;
}

public System.Xml.XmlDocument Monta_WKRadarRVI() {
 System.Xml.XmlDocument docNFeTemp = new System.Xml.XmlDocument();
 docNFeTemp.PreserveWhitespace = true;
 // Going through OuterXml gives the caller an independent copy; PreserveWhitespace is set first so
 // the text keeps its whitespace, and editing the copy leaves m_docWKRadarRVINFe untouched.
 docNFeTemp.LoadXml(m_docWKRadarRVINFe.OuterXml);
 return  docNFeTemp;
}

public System.Xml.XmlDocument Monta_NFe() {
 System.Xml.XmlNode nodeNFe;
 string pstrXMLNFe;
 // Takes the first NFe element anywhere in the document; if there is none, Item(0) is null and the
 // OuterXml access on the next line throws.
 nodeNFe =  m_docWKRadarRVINFe.GetElementsByTagName("NFe").Item(0);
 // The UTF-8 declaration is prefixed so the extracted NFe loads as a complete document of its own.
 pstrXMLNFe = System.String.Format("<?xml version='1.0' encoding='UTF-8' ?>{0}", nodeNFe.OuterXml);
 System.Xml.XmlDocument docNFeTemp = new System.Xml.XmlDocument();
 docNFeTemp.PreserveWhitespace = true;
 docNFeTemp.LoadXml(pstrXMLNFe);
 return  docNFeTemp;
}

/// <summary>
/// Builds a procEventoNFe for event type iTipoEvento by pairing the returned retEvento with the
/// highest nSeqEvento and the sent evento carrying that same sequence number.
/// </summary>
public System.Xml.XmlDocument Monta_eventoProc(int iTipoEvento) {
var nodeRetornosSefaz = m_docWKRadarRVINFe
   .GetElementsByTagName("RetornosSefaz")
   .Item(0);

var nodeEnviosSefaz = m_docWKRadarRVINFe
   .GetElementsByTagName("EnviosSefaz")
   .Item(0);

// Searches the retEnvEvento answer first; the predicate keeps only retEvento whose tpEvento equals
// iTipoEvento, so 5 keeps only events of type 5.
var retEventosSelected = Module1.SelecionarNos(
   m_docWKRadarRVINFe,
   (System.Xml.XmlElement)nodeRetornosSefaz,
   "NFe",
   Module1.NameSpaceNFe(),
   string.Format("./NFe:retEnvEvento/NFe:retEvento[NFe:infEvento/NFe:tpEvento = {0}]", iTipoEvento));

// When no direct event answer matched, falls back to events held inside a situation query answer,
// retConsSitNFe/procEventoNFe, under RetornosSefaz.
if (retEventosSelected.Count == 0) {
   retEventosSelected = Module1.SelecionarNos(
      m_docWKRadarRVINFe,
      (System.Xml.XmlElement)nodeRetornosSefaz,
      "NFe",
      Module1.NameSpaceNFe(),
      string.Format("./NFe:retConsSitNFe/NFe:procEventoNFe/NFe:retEvento[NFe:infEvento/NFe:tpEvento = {0}]", iTipoEvento));
}

var envEventosSelected = Module1.SelecionarNos(
   m_docWKRadarRVINFe,
   (System.Xml.XmlElement)nodeEnviosSefaz,
   "NFe",
   Module1.NameSpaceNFe(),
   string.Format("./NFe:envEvento/NFe:evento[NFe:infEvento/NFe:tpEvento = {0}]", iTipoEvento));

// This fallback also searches RetornosSefaz, because it looks for the evento stored inside the
// procEventoNFe of a situation query answer.
if (envEventosSelected.Count == 0) {
   envEventosSelected = Module1.SelecionarNos(
      m_docWKRadarRVINFe,
      (System.Xml.XmlElement)nodeRetornosSefaz,
      "NFe",
      Module1.NameSpaceNFe(),
      string.Format("./NFe:retConsSitNFe/NFe:procEventoNFe/NFe:evento[NFe:infEvento/NFe:tpEvento = {0}]", iTipoEvento));
}

var retEventoTmp = "";
// Starting at 0 with a strict greater-than means an event with nSeqEvento 0 or below is never
// chosen, and on a tie the first one found stays; sequences 1, 3, 2 leave maxNSeqEvento at 3 with
// that retEvento's XML.
var maxNSeqEvento = 0;
foreach (System.Xml.XmlNode retEventSelected in retEventosSelected) {            
    var nodeGet = Module1.SelecionarNo(
    m_docWKRadarRVINFe,
    (System.Xml.XmlElement)retEventSelected,
    "NFe",
    Module1.NameSpaceNFe(),
    "./NFe:infEvento/NFe:nSeqEvento");

    if (nodeGet == null)
        continue;

    // int.Parse throws FormatException when nSeqEvento is not an integer.
    if (int.Parse(nodeGet.InnerText) > maxNSeqEvento) {
        maxNSeqEvento = int.Parse(nodeGet.InnerText);
                
        retEventoTmp = retEventSelected.OuterXml;   
    }
}

var envEventoTmp = "";
foreach (System.Xml.XmlNode envEventSelected in envEventosSelected) {            
    var nodeGet = Module1.SelecionarNo(
    m_docWKRadarRVINFe,
    (System.Xml.XmlElement)envEventSelected,
    "NFe",
    Module1.NameSpaceNFe(),
    "./NFe:infEvento/NFe:nSeqEvento");

    if (nodeGet == null)
        continue;

    // Matches the chosen return's sequence by equality; if several sent events carry it, the last
    // in document order wins.
    if (int.Parse(nodeGet.InnerText) == maxNSeqEvento) {                
        envEventoTmp = envEventSelected.OuterXml;   
    }
}

// Both halves must be found; evento goes before retEvento inside the wrapper, whose versao is
// fixed at 1.00.
if (envEventoTmp.Length > 0 && retEventoTmp.Length > 0) {
 var nodesXMl = string.Format("<?xml version='1.0' encoding='UTF-8' ?><procEventoNFe xmlns='http://www.portalfiscal.inf.br/nfe' versao='{0}'>{1}{2}</procEventoNFe>", "1.00", envEventoTmp, retEventoTmp);

 System.Xml.XmlDocument docNFeTemp = new System.Xml.XmlDocument();
 docNFeTemp.PreserveWhitespace = true;
 docNFeTemp.LoadXml(nodesXMl);
 return docNFeTemp;
}
throw new System.Exception("Não há envio esperado para o retorno de Evento");
}

/// <summary>
/// Builds an nfeProc from the first NFe and the first authorization protocol found among the
/// children of RetornosSefaz, in document order.
/// </summary>
public System.Xml.XmlDocument Monta_procNFe() {
    System.Xml.XmlNode nodeTmp;
    string pstrProtNFe = null;
    System.Xml.XmlNode nodeRetorno;
    System.Xml.XmlNodeList nodeListaRetorno = m_docWKRadarRVINFe.GetElementsByTagName("RetornosSefaz");
    if  (nodeListaRetorno != null) {
        nodeRetorno = nodeListaRetorno.Item(0);
    }
    else {
        nodeRetorno = null;
    }
    // Walks the direct children of the first RetornosSefaz; the first retConsReciNFe,
    // retConsSitNFe or retEnviNFe whose protNFe cStat passes either status check supplies the
    // protocol and ends the loop.
    foreach ( System.Xml.XmlNode nodeProcessada in nodeRetorno.ChildNodes) {
        if  (nodeProcessada is System.Xml.XmlNode) {
            // Pode ser retConsSitNFe ou retConsReciNFe ou retEnviNFe
            if  (string.Compare(nodeProcessada.Name,"retConsReciNFe") == 0) {
                nodeTmp = Module1.SelecionarNo(m_docWKRadarRVINFe, (System.Xml.XmlElement)nodeProcessada, "NFe",
                   Module1.NameSpaceNFe(), "./NFe:protNFe/NFe:infProt/NFe:cStat");
                // Convert.ToInt32 throws if cStat is not numeric; a child whose cStat fails both
                // checks is skipped and the search goes on.
                if (nodeTmp != null && (NFFunctions.stbNFAutorizada_1(System.Convert.ToInt32(nodeTmp.InnerText)) ||
                                        NFFunctions.stbNFe_NFAutorizada_e_DenegadaOuUsoDenegado(System.Convert.ToInt32(nodeTmp.InnerText)))) {
                    nodeTmp = Module1.SelecionarNo(m_docWKRadarRVINFe, (System.Xml.XmlElement)nodeProcessada, "NFe",
                        Module1.NameSpaceNFe(), "./NFe:protNFe");
                    if (nodeTmp != null) {
                        pstrProtNFe = nodeTmp.OuterXml;
                        // Sair do laço
                        break;
                    }
                }
            }
            else
            if  (string.Compare(nodeProcessada.Name, "retConsSitNFe") == 0) {
                System.Xml.XmlNode nodeteste = Module1.SelecionarNo(m_docWKRadarRVINFe, (System.Xml.XmlElement)nodeProcessada, "NFe",
                    Module1.NameSpaceNFe(), "./NFe:protNFe/NFe:infProt/NFe:cStat");
                if (nodeteste != null) {
                    if  (NFFunctions.stbNFAutorizada_1(System.Convert.ToInt32(nodeteste.InnerText)) || 
                         NFFunctions.stbNFe_NFAutorizada_e_DenegadaOuUsoDenegado(System.Convert.ToInt32(nodeteste.InnerText))) {

                        // protNFe[1] picks the first protNFe child when the answer holds several.
                        nodeTmp = Module1.SelecionarNo(m_docWKRadarRVINFe, (System.Xml.XmlElement)nodeProcessada,
                       "NFe",
                       Module1.NameSpaceNFe(), "./NFe:protNFe[1]");
                        if (nodeTmp != null) {
                           pstrProtNFe = nodeTmp.OuterXml;
                           // Sair do laço
                           break;
                        }
                    }
                }
            }
            else
            if  (string.Compare(nodeProcessada.Name, "retEnviNFe") == 0) {
                System.Xml.XmlNode nodeTeste2 = Module1.SelecionarNo(m_docWKRadarRVINFe,
                    (System.Xml.XmlElement)nodeProcessada, "NFe", Module1.NameSpaceNFe(), "./NFe:protNFe/NFe:infProt/NFe:cStat");
                if (nodeTeste2 !=null ) {
                    if (NFFunctions.stbNFAutorizada_1(System.Convert.ToInt32(nodeTeste2.InnerText)) ||
                     NFFunctions.stbNFe_NFAutorizada_e_DenegadaOuUsoDenegado(System.Convert.ToInt32(nodeTeste2.InnerText))) {
                     nodeTmp = Module1.SelecionarNo(m_docWKRadarRVINFe, 
                                (System.Xml.XmlElement)nodeProcessada, "NFe", Module1.NameSpaceNFe(), "./NFe:protNFe[1]");
                     if (nodeTmp != null) {
                        pstrProtNFe = nodeTmp.OuterXml;
                        // Sair do laço
                        break;
                     }
                    }

                }
            }
        }
    }
    if (pstrProtNFe != null) {
        string sXml;
        System.Xml.XmlDocument docNFeTemp;

        System.Xml.XmlNode nodeNFe = m_docWKRadarRVINFe.GetElementsByTagName("NFe").Item(0);
        // The nfeProc versao is copied from the first infNFe element, so a missing infNFe or
        // versao attribute makes this line throw.
        string ver = m_docWKRadarRVINFe.GetElementsByTagName("infNFe").Item(0).Attributes["versao"].Value;
        sXml = string.Format("<?xml version='1.0' encoding='UTF-8' ?><nfeProc xmlns='http://www.portalfiscal.inf.br/nfe' versao='{0}'>{1}{2}</nfeProc>",
               ver,
               nodeNFe.OuterXml, 
               pstrProtNFe);
        
        docNFeTemp = new System.Xml.XmlDocument();
        docNFeTemp.PreserveWhitespace = true;
        docNFeTemp.LoadXml(sXml);
        return docNFeTemp;
    }
    throw new System.Exception("Não há protocolo de autorização para esta NF-e");
}

/// <summary>
/// Pairs a sent cancNFe with a returned retCancNFe into a procCancNFe.
/// </summary>
public System.Xml.XmlDocument Monta_procNFeCanc() {
    System.Xml.XmlNode nodeEnvCancelado = null;
    System.Xml.XmlNodeList nodeListaEnvio = m_docWKRadarRVINFe.GetElementsByTagName("EnviosSefaz");
    System.Xml.XmlNode nodeEnvio;
    if (nodeListaEnvio != null) {
        nodeEnvio = nodeListaEnvio.Item(0);
    }
    else {
        nodeEnvio = null;
    }
    
    // Without a break, the last cancNFe child is kept when there are several; Monta_procInutNFe
    // stops at the first instead.
    foreach (System.Xml.XmlNode node in nodeEnvio.ChildNodes) {
        if (node is System.Xml.XmlNode) {
            if (string.Compare(node.Name, "cancNFe") == 0) {
               nodeEnvCancelado = node;
            }
        }
    }
    
    System.Xml.XmlNode nodeRetornaCanc = null;
    System.Xml.XmlNodeList nodeListaRetorno = m_docWKRadarRVINFe.GetElementsByTagName("RetornosSefaz");
    System.Xml.XmlNode nodeRetorno;
    if (nodeListaRetorno != null) {
        nodeRetorno = nodeListaRetorno.Item(0);
    }
    else {
        nodeRetorno = null;
    }
    
    foreach (System.Xml.XmlNode node in nodeRetorno.ChildNodes) {
        if (node is System.Xml.XmlNode) {
            if (string.Compare(node.Name, "retCancNFe") == 0) {
               nodeRetornaCanc = node;
            }
        }
    }
    
    if (nodeEnvCancelado != null && nodeRetornaCanc != null) {
       // The wrapper's versao is taken from the sent cancNFe element, so that attribute must be
       // present.
       string ver = nodeEnvCancelado.Attributes["versao"].Value;
               string pstrProcCancNFe = string.Format("<?xml version='1.0' encoding='UTF-8' ?><procCancNFe xmlns='http://www.portalfiscal.inf.br/nfe' versao='{0}'>{1}{2}</procCancNFe>",
                                            ver, nodeEnvCancelado.OuterXml, nodeRetornaCanc.OuterXml);
    
       System.Xml.XmlDocument docNFeTemp = new System.Xml.XmlDocument();
       docNFeTemp.PreserveWhitespace = true;
       docNFeTemp.LoadXml(pstrProcCancNFe);
       return  docNFeTemp;
    }
    throw new System.Exception("Não há envio ou retorno de cancelamento para esta NF-e");
}

/// <summary>
/// Same pairing as Monta_procNFeCanc, for inutNFe and retInutNFe, except that the first match of
/// each is used.
/// </summary>
public System.Xml.XmlDocument Monta_procInutNFe() {
    System.Xml.XmlNode nodeEnvCancelado = null;
    System.Xml.XmlNodeList nodeListaEnvio = m_docWKRadarRVINFe.GetElementsByTagName("EnviosSefaz");
    System.Xml.XmlNode nodeEnvio;
    if (nodeListaEnvio != null) {
        nodeEnvio = nodeListaEnvio.Item(0);
    }
    else {
        nodeEnvio = null;
    }
    
    foreach (System.Xml.XmlNode node in nodeEnvio.ChildNodes) {
       if (node is System.Xml.XmlNode) {
          if (string.Compare(node.Name, "inutNFe") == 0) {
             nodeEnvCancelado = node;
             break;
          }
       }
    }
    
    System.Xml.XmlNode nodeRetornaCanc = null;
    System.Xml.XmlNodeList nodeListaRetorno = m_docWKRadarRVINFe.GetElementsByTagName("RetornosSefaz");
    System.Xml.XmlNode nodeRetorno;
    if (nodeListaRetorno != null) {
        nodeRetorno = nodeListaRetorno.Item(0);
    }
    else {
        nodeRetorno = null;
    }
    
    foreach (System.Xml.XmlNode node in nodeRetorno.ChildNodes) {
        if (node is System.Xml.XmlNode) {
            if (string.Compare(node.Name, "retInutNFe") == 0) {
               nodeRetornaCanc = node;
               break;
            }
        }
    }
    
    if (nodeEnvCancelado != null && nodeRetornaCanc != null) {
       string ver = nodeEnvCancelado.Attributes["versao"].Value;
               string pstrProcCancNFe = string.Format("<?xml version='1.0' encoding='UTF-8' ?><procInutNFe xmlns='http://www.portalfiscal.inf.br/nfe' versao='{0}'>{1}{2}</procInutNFe>",
                                            ver, nodeEnvCancelado.OuterXml, nodeRetornaCanc.OuterXml);
    
       System.Xml.XmlDocument docNFeTemp = new System.Xml.XmlDocument();
       docNFeTemp.PreserveWhitespace = true;
       docNFeTemp.LoadXml(pstrProcCancNFe);
       return  docNFeTemp;
    }
    throw new System.Exception("Não há envio ou retorno de inutilização para esta NF-e");
}

/// <summary>
/// Returns the first retConsSitNFe under RetornosSefaz whose cStat equals sStat, as a document of
/// its own.
/// </summary>
public System.Xml.XmlDocument Monta_retConsSitNFe(string sStat) {
 System.Xml.XmlNodeList nodeListaRetorno =  m_docWKRadarRVINFe.GetElementsByTagName("RetornosSefaz");
 System.Xml.XmlNode nodeRetorno;
 if  (nodeListaRetorno != null) {
     nodeRetorno = nodeListaRetorno.Item(0);
 }
 else {
     nodeRetorno = null;
 }
 // sStat goes into the XPath unquoted, so a numeric value such as 100 is compared as a number
 // against cStat; the loop body returns on its first pass, so only the first match is used.
 foreach (System.Xml.XmlNode nodeProcessada in Module1.SelecionarNos(m_docWKRadarRVINFe, (System.Xml.XmlElement)nodeRetorno, "NFe",
     Module1.NameSpaceNFe(), string.Format("./NFe:retConsSitNFe[NFe:cStat = {0}]", sStat))) {
     System.Xml.XmlNode retorno = nodeProcessada;
     string pstrRetNFe;
     pstrRetNFe = string.Format("<?xml version='1.0' encoding='UTF-8' ?>{0}", retorno.OuterXml);
     System.Xml.XmlDocument docNFeTemp = new System.Xml.XmlDocument();
     docNFeTemp.PreserveWhitespace = true;
     docNFeTemp.LoadXml(pstrRetNFe);
     return docNFeTemp;
 }
 throw new System.Exception("Não há nó retConsSitNFe para esta NF-e");
}
}
