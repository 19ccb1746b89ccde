/*
 * Gathers the per-provider hooks for several municipal NFS-e web-service layouts, each taking a
 * raw pointer to that provider's connection struct. Most hooks return fixed values, such as
 * namespaces, schema prefixes, layout versions, XPaths and tag names, or set the Id/id attribute
 * of a lot element. The rest do the real work: they turn an RPS file into a control file, read
 * error lists into a lot document or a status record, pull the provider CNPJ out of a message,
 * fill call parameters and post multipart uploads. The control file produced by the
 * CriarArquivoControle methods has a LoteInfo root wrapping the RPS root, and that is the shape
 * the /LoteInfo/... lookups elsewhere here expect. Some values come from the connection struct at
 * fixed byte offsets, so they depend on that struct's layout.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;

internal partial class Module1
{
    /// <summary>
    /// Ignores the connection pointer; the namespace URI is the same for every Curitiba connection.
    /// </summary>
    internal static unsafe string CuritibaGetNamespace([In] CConexaoCuritiba* c)
    {
        return "http://isscuritiba.curitiba.pr.gov.br/iss/nfse.xsd";
    }

    internal static unsafe string CuritibaGetTagDataHoraCancelamento([In] CConexaoCuritiba* c)
    {
        return "DataHoraCancelamento";
    }

    /// <summary>
    /// A null lot element is skipped silently. The attribute name is lowercase "id" here and in
    /// Gaspar but "Id" in DSF and Ginfes; XML attribute names are case-sensitive, so each provider
    /// must keep its own casing. For sNumLote "15" the attribute value is "Lote_15".
    /// </summary>
    internal static unsafe void CuritibaSetAtributosLote([In] CConexaoCuritiba* c, XmlElement eLote, string sNumLote)
    {
        if (eLote != null)
        {
            eLote.SetAttribute("id", string.Format("Lote_{0}", sNumLote));
        }
    }

    /// <summary>
    /// Builds the public lookup link for an issued NFS-e from three values in the response
    /// document. The Cnpj comes from inside IdentificacaoPrestador, and the Numero and
    /// CodigoVerificacao from inside InfNfse, each fetched through ObterElementoObrigatorio. The
    /// texts go into the query string exactly as read. For example, Cnpj 12345678000199, Numero 45
    /// and code AB12 give "...Default.aspx?doc=12345678000199&amp;num=45&amp;cod=AB12".
    /// </summary>
    internal static unsafe string CuritibaGetUrlConsultaNfse([In] CConexaoCuritiba* c, XmlDocument docXML)
    {
        XmlNode node;
        XmlNode node2;
        XmlNode node3 = ObterElementoObrigatorio((CConexaoNFSeBase*) c, "Cnpj", docXML, 0, "IdentificacaoPrestador", true);
        node2 = ObterElementoObrigatorio((CConexaoNFSeBase*) c, "Numero", docXML, 0, "InfNfse", true);
        node = ObterElementoObrigatorio((CConexaoNFSeBase*) c, "CodigoVerificacao", docXML, 0, "InfNfse", true);
        return string.Format("https://isscuritiba.curitiba.pr.gov.br/portalnfse/Default.aspx?doc={0}&num={1}&cod={2}", node3.InnerText, node2.InnerText, node.InnerText);
    }

    internal static unsafe void DSFSetAtributosCabecalho([In] CConexaoDSF* c, XmlElement eCabec)
    {
    }

    /// <summary>
    /// Same lot-id rule as Curitiba, but with the capitalised "Id" attribute name.
    /// </summary>
    internal static unsafe void DSFSetAtributosLote([In] CConexaoDSF* c, XmlElement eLote, string sNumLote)
    {
        if (eLote != null)
        {
            eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
        }
    }

    internal static unsafe string DSFGetXPathNfse([In] CConexaoDSF* c)
    {
        return null;
    }

    /// <summary>
    /// Wraps an RPS file into a control file and deletes the RPS file, in the same way as the
    /// FGMAISSBase and IPMBase versions. The control file path is the RPS path with every "RPS"
    /// replaced by "CONTROL", so "C:\lotes\RPS_7.xml" becomes "C:\lotes\CONTROL_7.xml". If no "RPS"
    /// occurs, both paths are the same file. The method returns 0 whenever it does not throw.
    /// </summary>
    internal static unsafe int DSFBaseCriarArquivoControle([In] CConexaoDSFBase* c, string sArquivo)
    {
        int iRetorno = 0;
        // FileMode.Open throws when the RPS file does not exist, so a missing input fails here
        // before anything is written or deleted.
        File.Open(sArquivo, FileMode.Open).Close();
        string sArquivoOriginal = sArquivo;
        string sArquivoControle = sArquivo.Replace("RPS", "CONTROL");
        // If a control file already exists, the lot is treated as already set up: only the RPS
        // file is removed, and the existing control file is left untouched.
        if (File.Exists(sArquivoControle))
        {
            File.Delete(sArquivo);
            return 0;
        }
        XmlDocument docRps = new XmlDocument();
        docRps.XmlResolver = null;
        try
        {
            // The RPS must parse before the control file is created, so a malformed file leaves no
            // half-built control file behind and the RPS is not deleted.
            docRps.Load(sArquivo);
        }
        catch (Exception ex)
        {
            throw new CNFSAUTOException(string.Format("Arquivo Xml não é bem-formado ou há algum problema desconhcido.\n{0}", ex.Message), -2147216614);
        }
        // Writes the LoteInfo skeleton with five empty flag elements in a fixed order. No
        // WriteStartDocument call is made, so the file has no XML declaration. Close must run
        // before the file is loaded again below.
        XmlTextWriter writer = new XmlTextWriter(sArquivoControle, Encoding.UTF8);
        writer.Formatting = Formatting.Indented;
        writer.WriteStartElement("LoteInfo");
        writer.WriteStartElement("ConseguiuEnviarLote");
        writer.WriteEndElement();
        writer.WriteStartElement("ConseguiuConsultarNFSe");
        writer.WriteEndElement();
        writer.WriteStartElement("GravouStatusFT");
        writer.WriteEndElement();
        writer.WriteStartElement("GravouProtocolo");
        writer.WriteEndElement();
        writer.WriteStartElement("TentouEnviarEmail");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.Flush();
        writer.Close();
        XmlDocument docControle = new XmlDocument();
        // The skeleton is read back so the RPS root can be deep-imported into the same document,
        // and it ends up as the last child of LoteInfo, after the five flags.
        docControle.Load(sArquivoControle);
        XmlNode nodeLoteInfo = ObterElemento("LoteInfo", docControle, 0, string.Empty);
        if (nodeLoteInfo != null)
        {
            nodeLoteInfo.AppendChild(docControle.ImportNode(docRps.DocumentElement, true));
        }
        docControle.Save(sArquivoControle);
        // The original is deleted only after the control file is saved; a failure during the save
        // leaves the RPS file in place.
        File.Delete(sArquivoOriginal);
        return iRetorno;
    }

    /// <summary>
    /// Copies the provider's error list (the element named by sTag in the response) into
    /// elemListaErros as Erro elements that hold only their Codigo and Descricao children. The
    /// result is false when the tag is missing, when it has no children, or when the whole list is
    /// copied. The result is true as soon as any Codigo reads exactly "203", and errors already
    /// appended stay in elemListaErros.
    /// </summary>
    internal static unsafe bool DSFBaseCarregarListaErros([In] CConexaoDSFBase* c, string sTag, XmlElement elemListaErros, [In] XmlDocument docResposta, [In] XmlDocument docLote)
    {
        XmlNode nodeCampo;
        IEnumerator enumerator;
        XmlNode nodeLista = ObterElemento(sTag, docResposta, 0, string.Empty);
        if (nodeLista != null)
        {
            if (nodeLista.ChildNodes.Count <= 0)
            {
                return false;
            }
            enumerator = nodeLista.ChildNodes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    IEnumerator enumeratorCampos;
                    XmlNode nodeErro = (XmlNode) enumerator.Current;
                    XmlElement elemErro = docLote.CreateElement("Erro");
                    enumeratorCampos = nodeErro.ChildNodes.GetEnumerator();
                    try
                    {
                        while (enumeratorCampos.MoveNext())
                        {
                            nodeCampo = (XmlNode) enumeratorCampos.Current;
                            // Matching is by Name, which includes any prefix, so prefixed children
                            // such as "ns2:Codigo" are not copied. DSFBaseGravarErrosStatus
                            // matches on LocalName instead.
                            if ((nodeCampo.Name == "Codigo") || (nodeCampo.Name == "Descricao"))
                            {
                                if ((nodeCampo.Name == "Codigo") && (nodeCampo.InnerText == "203"))
                                {
                                    return true;
                                }
                                // CopiarElemento is given docLote, so the copy can be appended to
                                // elemErro, which belongs to docLote rather than to the response
                                // document.
                                elemErro.AppendChild(CopiarElemento(nodeCampo, docLote));
                            }
                            // AppendChild of a node that is already a child moves it to the end,
                            // so appending elemErro on every field still leaves one Erro per error
                            // in elemListaErros.
                            elemListaErros.AppendChild(elemErro);
                        }
                    }
                    finally
                    {
                        IDisposable disposable = enumeratorCampos as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
                return false;
            }
            finally
            {
                IDisposable disposableLista = enumerator as IDisposable;
                if (disposableLista != null)
                {
                    disposableLista.Dispose();
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Writes error codes and descriptions into the fixed-size slots of a native status record.
    /// Slot n starts at byte 0x260 + n*0x138, with a 6-byte code field followed by a 300-byte
    /// description field. For iPosicao 2, the code goes to 0x4D0 and the description to 0x4D6.
    /// iPosicao is passed by reference, so later calls continue from the next free slot.
    /// </summary>
    internal static unsafe bool DSFBaseGravarErrosStatus([In] CConexaoDSFBase* c, XmlNode nNode, ref uint iPosicao, tagREG_STATUS_NFSE_NFPS* RegStatusNFSe)
    {
        // A null node means there is no error list to read, so slot 0 gets the fixed code "3" and
        // the text "Processado com Erro", and iPosicao is left unchanged.
        if (nNode == null)
        {
            CopiarTexto("3", (sbyte*) ((byte*) RegStatusNFSe + 0x260), 6);
            CopiarTexto("Processado com Erro", (sbyte*) ((byte*) RegStatusNFSe + 0x266), 300);
            return true;
        }
        if (nNode.ChildNodes.Count <= 0)
        {
            return false;
        }
        // Each child of nNode takes one slot, even when it has no Codigo or Descricao. The loop
        // stops once iPosicao reaches 10, so slots 0 to 9 are the only ones ever written, and any
        // further errors are dropped.
        for (int i = 0; (i < nNode.ChildNodes.Count) && (iPosicao < 10); i++)
        {
            IEnumerator enumerator = nNode.ChildNodes[i].ChildNodes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    XmlNode nodeCampo = (XmlNode) enumerator.Current;
                    // LocalName ignores prefixes, so "ns3:Codigo" also matches. Text is trimmed
                    // before CopiarTexto, which is given the field width as its limit.
                    if (nodeCampo.LocalName == "Codigo")
                    {
                        CopiarTexto(nodeCampo.InnerText.Trim(), (sbyte*) ((byte*) RegStatusNFSe + ((iPosicao * 0x138) + 0x260)), 6);
                    }
                    if (nodeCampo.LocalName == "Descricao")
                    {
                        CopiarTexto(nodeCampo.InnerText.Trim(), (sbyte*) ((byte*) RegStatusNFSe + ((iPosicao * 0x138) + 0x266)), 300);
                    }
                }
            }
            finally
            {
                IDisposable disposable;
                if ((disposable = enumerator as IDisposable) != null)
                {
                    disposable.Dispose();
                }
            }
            iPosicao++;
        }
        return true;
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the text and returns 40 lowercase hex digits with the dashes
    /// removed. For example, "abc" gives "a9993e364706816aba3e25717850c26c9cd0d89d". A null
    /// argument throws in GetBytes.
    /// </summary>
    internal static string GerarHashSHA1(string sTexto)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(sTexto);
        return BitConverter.ToString(new SHA1CryptoServiceProvider().ComputeHash(bytes)).Replace("-", "").ToLower();
    }

    internal static unsafe string DSFBaseGetCpfCnpjRemetente([In] CConexaoDSFBase* c, string sMensagemXML)
    {
        string str = null;
        int index = sMensagemXML.IndexOf("<CPFCNPJRemetente>");
        if (index >= 0)
        {
            // 0x12 is 18, the length of "<CPFCNPJRemetente>", so the read starts right after the
            // opening tag and ends at the closing tag: a 14-digit CNPJ or an 11-digit CPF. For
            // "<CPFCNPJRemetente>12345678000199</...>" the result is "12345678000199". Without the
            // closing tag Substring throws ArgumentOutOfRangeException. With no tag at all the
            // result is null.
            str = sMensagemXML.Substring(index + 0x12, sMensagemXML.IndexOf("</CPFCNPJRemetente>", index) - (index + 0x12));
        }
        return str;
    }

    /// <summary>
    /// Every call throws, because this provider has no lot-situation query; callers must not reach
    /// it for FGMAISS connections.
    /// </summary>
    internal static unsafe int FGMAISSBaseConsultarSituacaoLote([In] CConexaoFGMAISSBase* c, string sArquivo, [In] tagREG_STATUS_NFSE_NFPS* RegNFSeStatus)
    {
        throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
    }

    internal static unsafe void FGMAISSBaseSetAtributosConsulta([In] CConexaoFGMAISSBase* c, XmlElement eConsulta, int iEnum)
    {
    }

    internal static unsafe void FGMAISSBaseSetAtributosEnvioLote([In] CConexaoFGMAISSBase* c, XmlElement eEnvioLote)
    {
    }

    internal static unsafe void FGMAISSBaseSetAtributosCancelamento([In] CConexaoFGMAISSBase* c, XmlElement eCancelaLote)
    {
    }

    /// <summary>
    /// The message goes out unchanged, and sCabecalhoMsg is left as the caller passed it.
    /// </summary>
    internal static unsafe string FGMAISSBaseMontarMensagem([In] CConexaoFGMAISSBase* c, string sMensagemXml, int iEnum, ref string sCabecalhoMsg)
    {
        return sMensagemXml;
    }

    internal static unsafe void FGMAISSBaseConfigurarCabecalhoSoap([In] CConexaoFGMAISSBase* c, SoapHttpClientProtocol soapHttpProtocol, string sDadosMsg)
    {
    }

    internal static unsafe string FGMAISSGetXPathNfse([In] CConexaoFGMAISS* c)
    {
        return "";
    }

    internal static unsafe string FGMAISSGetPrefixoSchema([In] CConexaoFGMAISS* c)
    {
        return "nfseFGMAISS_v";
    }

    internal static unsafe string FGMAISSGetVersaoLayout([In] CConexaoFGMAISS* c)
    {
        return "1.00";
    }

    internal static unsafe string FGMAISSGetVersaoDados([In] CConexaoFGMAISS* c)
    {
        return "1.00";
    }

    internal static unsafe string FGMAISSGetNamespaceTipos([In] CConexaoFGMAISS* c)
    {
        return "";
    }

    internal static unsafe string FGMAISSGetNamespaceEnvio([In] CConexaoFGMAISS* c)
    {
        return "";
    }

    internal static unsafe void FGMAISSSetAtributosCabecalho([In] CConexaoFGMAISS* c, XmlElement eCabec)
    {
    }

    internal static unsafe void FGMAISSSetAtributosLote([In] CConexaoFGMAISS* c, XmlElement eLote, string sNumLote)
    {
    }

    /// <summary>
    /// Fills aParameters from the children of EnvNfe, in document order, and then overwrites the
    /// first two entries with text from the connection struct. sMensagemXml may be a file path or
    /// the XML text itself: Load is tried first as a path or URI, and LoadXml is used when that
    /// throws. EnvNfe is looked up first under a LoteInfo control root and then as the document
    /// root.
    /// </summary>
    internal static unsafe void FGMAISSPreencherParametros([In] CConexaoFGMAISS* c, string sMensagemXml, string[] aParameters)
    {
        XmlNode node;
        int num;
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        try
        {
            document.Load(sMensagemXml);
        }
        catch (Exception)
        {
            document.LoadXml(sMensagemXml);
        }
        node = document.SelectSingleNode("/LoteInfo/EnvNfe");
        if (node == null)
        {
            node = document.SelectSingleNode("/EnvNfe");
        }
        // The leading slash makes this path absolute, so it only matches when EnvNfe is the
        // document root. The control-file layout (LoteInfo/EnvNfe) falls through to the ObterElemento lookup
        // below.
        XmlNode oldChild = node.SelectSingleNode("/EnvNfe/Extensions");
        if (oldChild == null)
        {
            oldChild = ObterElemento("Extensions", document, 0, string.Empty);
        }
        // Extensions is removed before the count check, so it is not counted as a parameter and
        // never ends up in aParameters.
        if (oldChild != null)
        {
            node.RemoveChild(oldChild);
        }
        // The array must have exactly one slot per remaining EnvNfe child. For example, five
        // children need a five-element array, and a four-element array throws the
        // CNFSAUTOException below.
        if (aParameters.Length == node.ChildNodes.Count)
        {
            for (num = 0; num < node.ChildNodes.Count; num++)
            {
                aParameters[num] = node.ChildNodes[num].InnerText;
            }
            // The first two parameters are replaced by null-terminated byte strings read at
            // offsets 9608 and 9638 of the connection struct. Whatever the first two XML children
            // held is discarded.
            aParameters[0] = new string((sbyte*) ((byte*) c + 9608));
            aParameters[1] = new string((sbyte*) ((byte*) c + 9638));
        }
        else
        {
            throw new CNFSAUTOException("Não há parâmetros suficientes para completar a operação.", -2147467259);
        }
    }

    internal static unsafe string FlorianopolisGetPrefixoSchema([In] CConexaoFlorianopolis* c)
    {
        return "nfseFlorianopolis_v";
    }

    internal static unsafe string FlorianopolisGetVersaoLayout([In] CConexaoFlorianopolis* c)
    {
        return "1.00";
    }

    internal static unsafe string FlorianopolisGetVersaoDados([In] CConexaoFlorianopolis* c)
    {
        return "1.00";
    }

    internal static unsafe string FlorianopolisGetNamespaceTipos([In] CConexaoFlorianopolis* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string FlorianopolisGetNamespaceEnvio([In] CConexaoFlorianopolis* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe void FlorianopolisSetAtributosCabecalho([In] CConexaoFlorianopolis* c, XmlElement eCabec)
    {
    }

    internal static unsafe void FlorianopolisSetAtributosLote([In] CConexaoFlorianopolis* c, XmlElement eLote, string sNumLote)
    {
    }

    internal static unsafe string FlorianopolisGetXPathNfse([In] CConexaoFlorianopolis* c)
    {
        return "";
    }

    /// <summary>
    /// Reads the CNPJPrestador field from an ns1:Requisicao message. It uses its own namespace URI,
    /// distinct from the nfse.xsd namespaces above, and bound to the ns1 prefix only for this
    /// query. If that path does not match, SelectSingleNode returns null and reading InnerText
    /// throws NullReferenceException.
    /// </summary>
    internal static unsafe string FlorianopolisExtrairCnpjPrestador([In] CConexaoFlorianopolis* c, string sMensagemXML)
    {
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(sMensagemXML);
        XmlNamespaceManager nsmgr = new XmlNamespaceManager(document.NameTable);
        nsmgr.AddNamespace("ns1", "http://nfe.pmf.sc.gov.br/nfse/versao?tipo=xsd");
        nsmgr.AddNamespace("dsig", "http://www.w3.org/2000/09/xmldsig#");
        string innerText = document.SelectSingleNode("/ns1:Requisicao/ns1:Extensions/ns1:Field[@Id='CNPJPrestador']", nsmgr).InnerText;
        XmlNode oldChild = ObterElemento("Extensions", document, 0, string.Empty);
        // The removal changes only the local parsed copy; the caller's sMensagemXML string is not
        // modified by this method.
        ObterElemento("Requisicao", document, 0, string.Empty).RemoveChild(oldChild);
        return innerText;
    }

    internal static unsafe string GinfesGetPrefixoSchema([In] CConexaoGinfes* c)
    {
        return "nfseGinfes_v";
    }

    internal static unsafe string GinfesGetVersaoLayout([In] CConexaoGinfes* c)
    {
        return "3";
    }

    internal static unsafe string GinfesGetVersaoDados([In] CConexaoGinfes* c)
    {
        return "3";
    }

    internal static unsafe string GinfesGetNamespaceTipos([In] CConexaoGinfes* c)
    {
        return "http://www.ginfes.com.br/tipos_v03.xsd";
    }

    internal static unsafe string GinfesGetNamespaceEnvio([In] CConexaoGinfes* c)
    {
        return "http://www.ginfes.com.br/servico_enviar_lote_rps_envio_v03.xsd";
    }

    /// <summary>
    /// An absolute path with no namespace prefixes, so it only matches a ConsultarLoteRpsResposta
    /// root whose elements have no namespace. Such a form is produced, for example, by
    /// GinfesRemoverPrefixosNamespace, which strips the ns prefixes.
    /// </summary>
    internal static unsafe string GinfesGetXPathNfse([In] CConexaoGinfes* c)
    {
        return "/ConsultarLoteRpsResposta/ListaNfse/CompNfse/Nfse";
    }

    /// <summary>
    /// Accepts either a file path or XML text, like FGMAISSPreencherParametros, and looks for
    /// CNPJPrestador first in the control-file layout (/LoteInfo/EnvNfe) and then in a bare EnvNfe
    /// document.
    /// </summary>
    internal static unsafe string FGMAISSBaseExtrairCnpjPrestador([In] CConexaoFGMAISSBase* c, string sMensagemXML)
    {
        XmlNode node;
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        try
        {
            document.Load(sMensagemXML);
        }
        catch (Exception)
        {
            document.LoadXml(sMensagemXML);
        }
        node = document.SelectSingleNode("/LoteInfo/EnvNfe/Extensions/Field[@Id='CNPJPrestador']");
        if (node != null)
        {
            return node.InnerText;
        }
        node = document.SelectSingleNode("/EnvNfe/Extensions/Field[@Id='CNPJPrestador']");
        if (node != null)
        {
            return node.InnerText;
        }
        // When no CNPJPrestador field is found, the result is null, as in ObterCampoExtensao.
        return null;
    }

    /// <summary>
    /// Same control-file procedure as DSFBaseCriarArquivoControle: the control path is the RPS path
    /// with "RPS" replaced by "CONTROL", an existing control file only triggers deletion of the RPS
    /// file, and otherwise the RPS root is placed after the five empty flag elements under LoteInfo
    /// before the RPS file is removed.
    /// </summary>
    internal static unsafe int FGMAISSBaseCriarArquivoControle([In] CConexaoFGMAISSBase* c, string sArquivo)
    {
        int iRetorno = 0;
        // Throws for a missing RPS file before any other step.
        File.Open(sArquivo, FileMode.Open).Close();
        string sArquivoOriginal = sArquivo;
        string sArquivoControle = sArquivo.Replace("RPS", "CONTROL");
        if (File.Exists(sArquivoControle))
        {
            File.Delete(sArquivo);
            return 0;
        }
        XmlDocument docRps = new XmlDocument();
        docRps.XmlResolver = null;
        try
        {
            docRps.Load(sArquivo);
        }
        catch (Exception ex)
        {
            // The parser's message is appended after a newline so the caller sees both the generic
            // text and the specific cause.
            throw new CNFSAUTOException(string.Format("Arquivo Xml não é bem-formado ou há algum problema desconhcido.\n{0}", ex.Message), -2147216614);
        }
        XmlTextWriter writer = new XmlTextWriter(sArquivoControle, Encoding.UTF8);
        writer.Formatting = Formatting.Indented;
        writer.WriteStartElement("LoteInfo");
        writer.WriteStartElement("ConseguiuEnviarLote");
        writer.WriteEndElement();
        writer.WriteStartElement("ConseguiuConsultarNFSe");
        writer.WriteEndElement();
        writer.WriteStartElement("GravouStatusFT");
        writer.WriteEndElement();
        writer.WriteStartElement("GravouProtocolo");
        writer.WriteEndElement();
        writer.WriteStartElement("TentouEnviarEmail");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.Flush();
        writer.Close();
        XmlDocument docControle = new XmlDocument();
        docControle.Load(sArquivoControle);
        XmlNode nodeLoteInfo = ObterElemento("LoteInfo", docControle, 0, string.Empty);
        if (nodeLoteInfo != null)
        {
            nodeLoteInfo.AppendChild(docControle.ImportNode(docRps.DocumentElement, true));
        }
        docControle.Save(sArquivoControle);
        File.Delete(sArquivoOriginal);
        return iRetorno;
    }

    /// <summary>
    /// The new element is created from doc, so doc must be the document that owns node; otherwise
    /// AppendChild rejects the child. Every call that does not throw returns true.
    /// </summary>
    internal static unsafe bool FGMAISSBaseAdicionarElemento([In] CConexaoFGMAISSBase* c, XmlNode node, XmlDocument doc, string sElementTag, string sElementValue)
    {
        XmlElement newChild = doc.CreateElement(sElementTag);
        newChild.AppendChild(doc.CreateTextNode(sElementValue));
        node.AppendChild(newChild);
        return true;
    }

    /// <summary>
    /// Appends one Erro text element under /LoteInfo/ErroConsultaLote and creates that container on
    /// first use, so repeated calls add their errors side by side in one list. The path is
    /// absolute, so docLote must have a LoteInfo root, like a control file.
    /// </summary>
    internal static unsafe bool FGMAISSBaseAdicionarErroConsultaLote([In] CConexaoFGMAISSBase* c, XmlDocument docLote, string sElementValue)
    {
        XmlNode node = docLote.SelectSingleNode("/LoteInfo/ErroConsultaLote");
        if (node == null)
        {
            XmlElement child = docLote.CreateElement("ErroConsultaLote");
            ObterElementoObrigatorio((CConexaoNFSeBase*) c, docLote.SelectSingleNode("/LoteInfo")).AppendChild(child);
            // The lookup is repeated after creation to confirm the new element sits at the
            // expected path; false is returned if it cannot be found there.
            node = docLote.SelectSingleNode("/LoteInfo/ErroConsultaLote");
            if (node == null)
            {
                return false;
            }
        }
        string name = "Erro";
        XmlElement element2 = docLote.CreateElement(name);
        element2.AppendChild(docLote.CreateTextNode(sElementValue));
        node.AppendChild(element2);
        return true;
    }

    internal static unsafe string GasparGetPrefixoSchema([In] CConexaoGaspar* c)
    {
        return "nfseGaspar_v";
    }

    internal static unsafe string GasparGetVersaoLayout([In] CConexaoGaspar* c)
    {
        return "1.00";
    }

    internal static unsafe string GasparGetVersaoDados([In] CConexaoGaspar* c)
    {
        return "1.00";
    }

    internal static unsafe string GasparGetNamespaceTipos([In] CConexaoGaspar* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string GasparGetNamespaceEnvio([In] CConexaoGaspar* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string GasparGetTagDataHoraCancelamento([In] CConexaoGaspar* c)
    {
        return "DataHoraCancelamento";
    }

    internal static unsafe void GasparSetAtributosLote([In] CConexaoGaspar* c, XmlElement eLote, string sNumLote)
    {
        if (eLote != null)
        {
            eLote.SetAttribute("id", string.Format("Lote_{0}", sNumLote));
        }
    }

    /// <summary>
    /// Ginfes names the cancellation timestamp tag "DataHora", while Curitiba and Gaspar use
    /// "DataHoraCancelamento".
    /// </summary>
    internal static unsafe string GinfesGetTagDataHoraCancelamento([In] CConexaoGinfes* c)
    {
        return "DataHora";
    }

    /// <summary>
    /// Both declarations are set as ordinary attributes of the element, which puts them into the
    /// serialized cancellation request.
    /// </summary>
    internal static unsafe void GinfesSetAtributosCancelamento([In] CConexaoGinfes* c, XmlElement eCancelar)
    {
        if (eCancelar != null)
        {
            eCancelar.SetAttribute("xmlns", "http://www.ginfes.com.br/servico_cancelar_nfse_envio");
            eCancelar.SetAttribute("xmlns:tipos", "http://www.ginfes.com.br/tipos");
        }
    }

    internal static unsafe void GinfesSetAtributosLote([In] CConexaoGinfes* c, XmlElement eLote, string sNumLote)
    {
        if (eLote != null)
        {
            eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
        }
    }

    /// <summary>
    /// Returns 1 only for the exact strings "92" or "E92". Any other value, including " 92" with a
    /// space or "e92", returns 0.
    /// </summary>
    internal static unsafe int GinfesVerificarCodigoErro([In] CConexaoGinfes* c, string sMsgErro)
    {
        if ((sMsgErro != "92") && (sMsgErro != "E92"))
        {
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// Maps the integer at byte offset 9512 of the connection struct to a short lowercase name,
    /// which is 3548500 to "santos" for example. The separate check after the switch behaves like
    /// one more case. Any unlisted value gives an empty string.
    /// </summary>
    internal static unsafe string GinfesGetNomeMunicipio([In] CConexaoGinfes* c)
    {
        int iCodigoMunicipio = *(int*) ((byte*) c + 9512);
        switch (iCodigoMunicipio)
        {
            case 2507507:
                return "joaopessoa";

            case 1302603:
                return "manaus";

            case 2704302:
                return "maceio";

            case 2307650:
                return "maracanau";

            case 2704708:
                return "marechaldeodoro";

            case 2700300:
                return "arapiraca";

            case 3147105:
                return "parademinas";

            case 3513801:
                return "diadema";

            case 3513009:
                return "cotia";

            case 3518800:
                return "guarulhos";

            case 3518404:
                return "guaratingueta";

            case 3525904:
                return "jundiai";

            case 3519071:
                return "hortolandia";

            case 3523909:
                return "itu";

            case 3543402:
                return "ribeiraopreto";

            case 3547809:
                return "santoandre";

            case 3548500:
                return "santos";

            case 3549904:
                return "sjc";

            case 3548708:
                return "saobernardo";

            case 3549805:
                return "sjrp";
        }
        if (iCodigoMunicipio == 4125506)
        {
            return "sjp";
        }
        return "";
    }

    /// <summary>
    /// Strips the prefixes ns1: to ns8: so that elements can be found by plain names. For example,
    /// "&lt;ns3:Situacao&gt;" becomes "&lt;Situacao&gt;". A null or empty message is returned as it
    /// is.
    /// </summary>
    internal static unsafe string GinfesRemoverPrefixosNamespace([In] CConexaoGinfes* c, string sMensagemXML)
    {
        if (!string.IsNullOrEmpty(sMensagemXML))
        {
            sMensagemXML = sMensagemXML.Replace("ns1:", "");
            sMensagemXML = sMensagemXML.Replace("ns2:", "");
            sMensagemXML = sMensagemXML.Replace("ns3:", "");
            sMensagemXML = sMensagemXML.Replace("ns4:", "");
            sMensagemXML = sMensagemXML.Replace("ns5:", "");
            sMensagemXML = sMensagemXML.Replace("ns6:", "");
            sMensagemXML = sMensagemXML.Replace("ns7:", "");
            sMensagemXML = sMensagemXML.Replace("ns8:", "");
            // Renames a p1-prefixed return-message list into the
            // ListaErrosEnvioLote/ErrosEnvioLote shape. "p1:MensagemRetorno" must be replaced
            // before "p1:Mensagem", or the shorter pattern would turn it into "MensagemRetorno".
            // For example,
            // "<p1:ListaMensagemRetorno><p1:MensagemRetorno><p1:Codigo>E92</p1:Codigo>" becomes
            // "<ListaErrosEnvioLote><ErrosEnvioLote><Codigo>E92</Codigo>".
            if (sMensagemXML.Contains("p1:ListaMensagemRetorno"))
            {
                sMensagemXML = sMensagemXML.Replace("p1:ListaMensagemRetorno", "ListaErrosEnvioLote");
                sMensagemXML = sMensagemXML.Replace("/p1:ListaMensagemRetorno", "/ListaErrosEnvioLote");
                sMensagemXML = sMensagemXML.Replace("p1:MensagemRetorno", "ErrosEnvioLote");
                sMensagemXML = sMensagemXML.Replace("/p1:MensagemRetorno", "/ErrosEnvioLote");
                sMensagemXML = sMensagemXML.Replace("p1:Codigo", "Codigo");
                sMensagemXML = sMensagemXML.Replace("/p1:Codigo", "/Codigo");
                sMensagemXML = sMensagemXML.Replace("p1:Mensagem", "Mensagem");
                sMensagemXML = sMensagemXML.Replace("/p1:Mensagem", "/Mensagem");
                sMensagemXML = sMensagemXML.Replace("p1:Correcao", "Correcao");
                sMensagemXML = sMensagemXML.Replace("/p1:Correcao", "/Correcao");
            }
        }
        return sMensagemXML;
    }

    /// <summary>
    /// Turns a lot query into a situation query, sends it through ConsultarSituacaoLote, and checks
    /// the Situacao value in the reply. If the reply contains Situacao 3 or 4 with the ns3 prefix,
    /// the result is false and the ref string keeps the rewritten request. Otherwise the reply,
    /// with its root renamed to ConsultarLoteRpsResposta, replaces the ref string and the result is
    /// true.
    /// </summary>
    internal static unsafe bool GinfesConsultarSituacaoLote([In] CConexaoGinfes* c, ref string sXmlConsultaSituacao)
    {
        string str = sXmlConsultaSituacao.Replace("ConsultarLoteRpsEnvio", "ConsultarSituacaoLoteRpsEnvio");
        // The ref argument is updated before the call, so on the false path the caller gets the
        // situation request rather than its original lot query.
        sXmlConsultaSituacao = str;
        string str2 = ConsultarSituacaoLote((CConexaoNFSeBase*) c, str);
        // Plain text matching: "<ns3:Situacao>4</ns3:Situacao>" matches, but a different prefix or
        // added whitespace does not, and such a reply takes the true path.
        if (!str2.Contains("<ns3:Situacao>4</ns3:Situacao>") && !str2.Contains("<ns3:Situacao>3</ns3:Situacao>"))
        {
            sXmlConsultaSituacao = str2.Replace("ConsultarSituacaoLoteRpsResposta", "ConsultarLoteRpsResposta");
            return true;
        }
        return false;
    }

    internal static unsafe CConexaoGNRE* GNRECopiar([In] CConexaoGNRE* c, [In] CConexaoGNRE* e)
    {
        Copiar((CWKInicializador*) c, (CWKInicializador*) e);
        return c;
    }

    internal static unsafe int GNREGetValorPadrao([In] CConexaoGNRE* c)
    {
        return 0;
    }

    internal static unsafe int GNREGetValorPadrao2([In] CConexaoGNRE* c)
    {
        return 0;
    }

    /// <summary>
    /// Every call throws, because this provider has neither a situation query nor a lot query.
    /// </summary>
    internal static unsafe int IPMBaseConsultarSituacaoLote([In] CConexaoIPMBase* c, string sArquivo, [In] tagREG_STATUS_NFSE_NFPS* RegNFSeStatus)
    {
        throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
    }

    internal static unsafe int IPMBaseConsultarLote([In] CConexaoIPMBase* c, string sArquivo, [In] tagREG_STATUS_NFSE_NFPS* RegNFSeStatus)
    {
        throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
    }

    internal static unsafe void IPMBaseSetAtributosConsulta([In] CConexaoIPMBase* c, XmlElement eConsulta, int iEnum)
    {
    }

    internal static unsafe void IPMBaseSetAtributosEnvioLote([In] CConexaoIPMBase* c, XmlElement eEnvioLote)
    {
    }

    internal static unsafe void IPMBaseSetAtributosCancelamento([In] CConexaoIPMBase* c, XmlElement eCancelaLote)
    {
    }

    internal static unsafe string IPMBaseMontarMensagem([In] CConexaoIPMBase* c, string sMensagemXml, int iEnum, ref string sCabecalhoMsg)
    {
        return sMensagemXml;
    }

    internal static unsafe void IPMSetAtributosCabecalho([In] CConexaoIPM* c, XmlElement eCabec)
    {
    }

    internal static unsafe void IPMSetAtributosLote([In] CConexaoIPM* c, XmlElement eLote, string sNumLote)
    {
    }

    internal static unsafe string IPMGetXPathNfse([In] CConexaoIPM* c)
    {
        return "";
    }

    internal static unsafe string IPMGetPrefixoSchema([In] CConexaoIPM* c)
    {
        return "nfseIPM_v";
    }

    internal static unsafe string IPMGetVersaoLayout([In] CConexaoIPM* c)
    {
        return "1.00";
    }

    internal static unsafe string IPMGetVersaoDados([In] CConexaoIPM* c)
    {
        return "1.00";
    }

    internal static unsafe string IPMGetNamespaceTipos([In] CConexaoIPM* c)
    {
        return "";
    }

    internal static unsafe string IPMGetNamespaceEnvio([In] CConexaoIPM* c)
    {
        return "";
    }

    /// <summary>
    /// Posts the form fields in nvc and the files as one multipart/form-data request and returns
    /// the response body decoded as ISO-8859-1. The boundary is made from the current tick count in
    /// hex, so each call gets a new one. The whole body is built in memory first, because
    /// ContentLength must be set before GetRequestStream is called.
    /// </summary>
    internal static unsafe string IPMEnviarArquivosMultipart([In] CConexaoIPM* c, string url, string[] files, NameValueCollection nvc)
    {
        Stream requestStream;
        HttpWebRequest webRequest;
        byte[] boundaryBytes;
        byte[] bytes;
        int num2;
        byte[] buffer4;
        FileStream stream2;
        IEnumerator enumerator;
        string str;
        WebResponse response;
        Stream stream3;
        byte[] buffer5;
        string str2;
        IDisposable disposable;
        byte[] buffer6;
        string str3;
        string str4;
        string str5;
        string str6;
        string str7;
        long ticks;
        int num3;
        ticks = DateTime.Now.Ticks;
        str = "----------------------------" + ticks.ToString("x");
        boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + str + "\r\n");
        // Each form field starts with CRLF, "--boundary" and CRLF, then its Content-Disposition
        // line, a blank line, and the value. For example, key "login" with value "x" gives
        // "\r\n--B\r\nContent-Disposition: form-data; name="login";\r\n\r\nx".
        str5 = ((("\r\n--" + str) + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n") + "{1}");
        str6 = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n Content-Type: application/octet-stream\r\n\r\n";
        webRequest = (HttpWebRequest) WebRequest.Create(url);
        webRequest.ContentType = "multipart/form-data; boundary=" + str;
        webRequest.Method = "POST";
        webRequest.KeepAlive = true;
        // ConfigurarRequisicao receives the request after method, content type and keep-alive are
        // set, and before any body bytes are sent.
        ConfigurarRequisicao(c, webRequest);
        requestStream = new MemoryStream();
        enumerator = nvc.Keys.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                str2 = (string) enumerator.Current;
                str7 = string.Format(str5, str2, nvc[str2]);
                bytes = Encoding.UTF8.GetBytes(str7);
                requestStream.Write(bytes, 0, bytes.Length);
            }
        }
        finally
        {
            if ((disposable = enumerator as IDisposable) != null)
            {
                disposable.Dispose();
            }
        }
        requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
        for (num3 = 0; num3 < files.Length; num3++)
        {
            str3 = files[num3];
            // Every file part uses the field name "f1" and the full local path as its filename.
            // The file is copied in chunks of up to 1024 bytes, and each part is followed by a
            // boundary line.
            str4 = string.Format(str6, "f1", str3);
            buffer6 = Encoding.UTF8.GetBytes(str4);
            requestStream.Write(buffer6, 0, buffer6.Length);
            stream2 = new FileStream(str3, FileMode.Open, FileAccess.Read);
            buffer4 = new byte[0x400];
            for (num2 = stream2.Read(buffer4, 0, buffer4.Length); num2 != 0; num2 = stream2.Read(buffer4, 0, buffer4.Length))
            {
                requestStream.Write(buffer4, 0, num2);
            }
            requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
            stream2.Close();
        }
        webRequest.ContentLength = requestStream.Length;
        stream3 = webRequest.GetRequestStream();
        requestStream.Position = 0L;
        // Length - 1 + 1 equals the full body length. The body always holds at least the boundary
        // written after the fields, so the length is never zero.
        buffer5 = new byte[Convert.ToInt32((long) (requestStream.Length - 1L)) + 1];
        requestStream.Read(buffer5, 0, buffer5.Length);
        requestStream.Close();
        stream3.Write(buffer5, 0, buffer5.Length);
        stream3.Close();
        response = webRequest.GetResponse();
        // The response is read with ISO-8859-1 regardless of any charset the server declares.
        string sResposta = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("iso-8859-1")).ReadToEnd();
        response.Close();
        return sResposta;
    }

    /// <summary>
    /// Reads the provider CPF/CNPJ from /nfse/prestador/cpfcnpj. The path has no namespace, so it
    /// matches only elements with no namespace. When the node is absent the result is an empty
    /// string, unlike FGMAISSBaseExtrairCnpjPrestador, which returns null; sMensagemXML must be XML
    /// text, since LoadXml does not accept a file path.
    /// </summary>
    internal static unsafe string IPMBaseExtrairCnpjPrestador([In] CConexaoIPMBase* c, string sMensagemXML)
    {
        XmlNode node;
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(sMensagemXML);
        node = document.SelectSingleNode("/nfse/prestador/cpfcnpj");
        if (node != null)
        {
            return node.InnerText;
        }
        return "";
    }

    /// <summary>
    /// Same control-file procedure as the DSFBase and FGMAISSBase versions: the RPS file must exist
    /// and parse, an existing control file only triggers deletion of the RPS file, and otherwise a
    /// LoteInfo skeleton with the RPS root appended is saved before the RPS file is deleted.
    /// </summary>
    internal static unsafe int IPMBaseCriarArquivoControle([In] CConexaoIPMBase* c, string sArquivo)
    {
        int iRetorno = 0;
        File.Open(sArquivo, FileMode.Open).Close();
        string sArquivoOriginal = sArquivo;
        string sArquivoControle = sArquivo.Replace("RPS", "CONTROL");
        // A control file left by an earlier run is kept as is, so its flag elements and any data
        // added to it survive a second call.
        if (File.Exists(sArquivoControle))
        {
            File.Delete(sArquivo);
            return 0;
        }
        XmlDocument docRps = new XmlDocument();
        docRps.XmlResolver = null;
        try
        {
            docRps.Load(sArquivo);
        }
        catch (Exception ex)
        {
            throw new CNFSAUTOException(string.Format("Arquivo Xml não é bem-formado ou há algum problema desconhcido.\n{0}", ex.Message), -2147216614);
        }
        XmlTextWriter writer = new XmlTextWriter(sArquivoControle, Encoding.UTF8);
        writer.Formatting = Formatting.Indented;
        writer.WriteStartElement("LoteInfo");
        writer.WriteStartElement("ConseguiuEnviarLote");
        writer.WriteEndElement();
        writer.WriteStartElement("ConseguiuConsultarNFSe");
        writer.WriteEndElement();
        writer.WriteStartElement("GravouStatusFT");
        writer.WriteEndElement();
        writer.WriteStartElement("GravouProtocolo");
        writer.WriteEndElement();
        writer.WriteStartElement("TentouEnviarEmail");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.Flush();
        writer.Close();
        XmlDocument docControle = new XmlDocument();
        docControle.Load(sArquivoControle);
        XmlNode nodeLoteInfo = ObterElemento("LoteInfo", docControle, 0, string.Empty);
        if (nodeLoteInfo != null)
        {
            nodeLoteInfo.AppendChild(docControle.ImportNode(docRps.DocumentElement, true));
        }
        docControle.Save(sArquivoControle);
        File.Delete(sArquivoOriginal);
        return iRetorno;
    }
}
