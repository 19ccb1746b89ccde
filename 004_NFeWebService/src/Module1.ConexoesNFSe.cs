/*
 * Holds connection-specific hooks for municipal service-invoice web services, chosen by
 * overloading on the connection pointer type: reply rewriting, provider CNPJ extraction, fixed
 * per-city constants and SOAP calls forwarded to typed proxies. A lot moves through a control file
 * in steps. CriarArquivoControle turns an RPS file into a CONTROL file with empty flag elements
 * and the RPS document under Lote/ListaRps. ProcessarArquivoControle then reads those flags to
 * choose the send or query step and saves the document back, and GravarStatusControle fills three
 * of the flags. Several methods read struct fields at fixed byte offsets through raw pointers, so
 * they depend on the exact struct layout.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;

internal partial class Module1
{
    /// <summary>
    /// Rewrites a web-service reply according to iEnum before the caller reads it. For 0 it renames
    /// the response root to EnviarLoteRpsResposta. For 1 and 2 it parses the reply and, on a
    /// failure marker, rebuilds just the message list; 1 also pads a date-only DataEmissao. For 4
    /// it rebuilds a failed cancellation or renames the confirmation element. Other values of
    /// iEnum, and 2 on success, return the text unchanged; Replace changes every occurrence,
    /// opening and closing tags alike.
    /// </summary>
    internal static unsafe string TratarMensagemRetorno(CConexaoMaracanau* c, string sMensagemXml, int iEnum)
    {
        if (iEnum == 0)
        {
            sMensagemXml = sMensagemXml.Replace("RecepcionarLoteRpsResposta", "EnviarLoteRpsResposta");
        }
        else if ((iEnum == 1) || (iEnum == 2))
        {
            // LoadXml throws XmlException on malformed text, so for 1 and 2 the reply must be
            // well-formed even when no rewrite follows.
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(sMensagemXml);
            // Failure is detected by a plain text match, so only this exact spelling, with no
            // namespace prefix or inner spaces, triggers the rebuild.
            if (sMensagemXml.Contains("<Sucesso>false</Sucesso>"))
            {
                XmlDocument docErros = new XmlDocument();
                docErros.AppendChild(docErros.CreateXmlDeclaration("1.0", "UTF-8", ""));
                docErros.CreateElement("ConsultarLoteRpsResposta");
                XmlElement elemListaMensagens = docErros.CreateElement("ListaMensagemRetorno");
                // Only direct children of the node found here are scanned, so a MensagemRetorno
                // nested one level deeper is not copied.
                XmlNode nodeResposta = ObterElementoObrigatorio((CConexaoNFSeBase*) c, "ConsultarLoteRpsResposta", document, 0, "", true);
                // Each source message gets its own MensagemRetorno element in the list.
                foreach (XmlNode nodeMensagem in nodeResposta.ChildNodes)
                {
                    if (nodeMensagem.LocalName == "MensagemRetorno")
                    {
                        XmlElement elemMensagem = docErros.CreateElement("MensagemRetorno");
                        // Copying InnerXml keeps the message's child elements but not any
                        // attributes on the source MensagemRetorno element itself.
                        elemMensagem.InnerXml = nodeMensagem.InnerXml;
                        elemListaMensagens.AppendChild(elemMensagem);
                    }
                }
                // ListaMensagemRetorno becomes the document element, so the returned text is the
                // declaration followed by that list and its copied messages.
                docErros.AppendChild(elemListaMensagens);
                return docErros.InnerXml;
            }
            // For iEnum 2 on success, control leaves this block and the original text is returned,
            // not the parsed document.
            if (iEnum == 1)
            {
                XmlNode nodeInfNfse = ObterElemento((CConexaoNFSeBase*) c, "InfNfse", document, 0, "");
                if (nodeInfNfse != null)
                {
                    foreach (XmlNode nodeCampo in nodeInfNfse.ChildNodes)
                    {
                        // A value of at most 10 characters, such as one shaped yyyy-MM-dd, gets a
                        // midnight time appended, taking it from 10 to 19 characters; the break
                        // stops after the first such field.
                        if ((nodeCampo.LocalName == "DataEmissao") && (nodeCampo.InnerText.Length < 11))
                        {
                            nodeCampo.InnerText = nodeCampo.InnerText + "T00:00:00";
                            break;
                        }
                    }
                }
                // The document is re-serialized here, so the returned text can differ in layout
                // from the input even when no field was padded.
                return document.InnerXml;
            }
        }
        else if (iEnum == 4)
        {
            // Same text-match rule as above; on success no parsing happens and only the rename
            // further down applies.
            if (sMensagemXml.Contains("<Sucesso>false</Sucesso>"))
            {
                XmlDocument docResposta = new XmlDocument { XmlResolver = null };
                docResposta.LoadXml(sMensagemXml);
                XmlDocument docCancelamento = new XmlDocument();
                docCancelamento.AppendChild(docCancelamento.CreateXmlDeclaration("1.0", "UTF-8", ""));
                // The rebuilt reply is CancelarNfseResposta holding DataHora, with its text copied
                // from the reply, followed by ListaMensagemRetorno.
                XmlElement elemCancelarNfseResposta = docCancelamento.CreateElement("CancelarNfseResposta");
                // The reply must hold DataHora and CancelarNfseResposta. The result of ObterElementoObrigatorio is
                // dereferenced with no null check.
                XmlNode nodeDataHora = ObterElementoObrigatorio((CConexaoNFSeBase*) c, "DataHora", docResposta, 0, "", true);
                XmlElement elemDataHora = docCancelamento.CreateElement("DataHora");
                elemDataHora.AppendChild(docCancelamento.CreateTextNode(nodeDataHora.InnerText));
                elemCancelarNfseResposta.AppendChild(elemDataHora);
                XmlElement elemListaMensagens = docCancelamento.CreateElement("ListaMensagemRetorno");
                XmlNode nodeCancelarNfseResposta = ObterElementoObrigatorio((CConexaoNFSeBase*) c, "CancelarNfseResposta", docResposta, 0, "", true);
                // As with the query failure, each MensagemRetorno gets its own element.
                foreach (XmlNode nodeMensagem in nodeCancelarNfseResposta.ChildNodes)
                {
                    if (nodeMensagem.LocalName == "MensagemRetorno")
                    {
                        XmlElement elemMensagem = docCancelamento.CreateElement("MensagemRetorno");
                        elemMensagem.InnerXml = nodeMensagem.InnerXml;
                        elemListaMensagens.AppendChild(elemMensagem);
                    }
                }
                elemCancelarNfseResposta.AppendChild(elemListaMensagens);
                docCancelamento.AppendChild(elemCancelarNfseResposta);
                return docCancelamento.InnerXml;
            }
            // For example, the opening and closing InfConfirmacaoCancelamento tags both become
            // Confirmacao; any longer name containing this text changes too.
            sMensagemXml = sMensagemXml.Replace("InfConfirmacaoCancelamento", "Confirmacao");
        }
        return sMensagemXml;
    }

    /// <summary>
    /// Takes the provider CNPJ from the Extensions field with Id CNPJPrestador, not from the
    /// message body; a LoadXml error is not wrapped here, unlike the file-based ObterCampoExtensao.
    /// </summary>
    internal static unsafe string ObterCnpjPrestador(CConexaoNFSe* c, string sMensagemXML)
    {
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        doc.LoadXml(sMensagemXML);
        return ObterCampoExtensao(doc, "CNPJPrestador");
    }

    /// <summary>
    /// This wrapper and ValidarRetorno pass the document's root as the node to check; a document
    /// with no root passes null.
    /// </summary>
    internal static unsafe int ValidarLote(CConexaoNFSe* c, XmlDocument docLote)
    {
        return ValidarLote(c, docLote, docLote.DocumentElement);
    }

    internal static unsafe int ValidarRetorno(CConexaoNFSe* c, XmlDocument docLote)
    {
        return ValidarRetorno(c, docLote, docLote.DocumentElement);
    }

    /// <summary>
    /// Passes the region at byte offset 9520 as a CNFECertificados pointer and the ushort at offset
    /// 9516 as the second argument, with 0 last; these offsets hold only while the CConexaoNFSe
    /// layout stays the same.
    /// </summary>
    internal static unsafe X509Certificate2 ObterCertificado(CConexaoNFSe* c)
    {
        return ObterCertificado((CNFECertificados*) (((byte*) c) + 9520), *((ushort*) (((byte*) c) + 9516)), 0);
    }

    /// <summary>
    /// Fills three flags of a control file built by CriarArquivoControle. GravouStatusFT gets the
    /// ushort at the start of RegControle in decimal. The other two get "Sim" when their byte at
    /// offset 9 or 10 is non-zero, and empty text otherwise. Each element must already exist:
    /// SelectSingleNode returns null otherwise, and setting InnerText then throws. It returns 0
    /// whenever it completes.
    /// </summary>
    internal static unsafe int GravarStatusControle(CConexaoNFSe* c, string sArquivo, tagREG_STATUS_NFSE_CONTROLE* RegControle)
    {
        // Opening and closing the file first makes a missing or locked file fail with an IO
        // exception before any parsing.
        File.Open(sArquivo, FileMode.Open).Close();
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        doc.Load(sArquivo);
        doc.SelectSingleNode("//GravouStatusFT").InnerText = Convert.ToString(*((ushort*) RegControle));
        doc.SelectSingleNode("//GravouProtocolo").InnerText = (*(((byte*) RegControle) + 9) != 0) ? "Sim" : "";
        doc.SelectSingleNode("//TentouEnviarEmail").InnerText = (*(((byte*) RegControle) + 10) != 0) ? "Sim" : "";
        GravarXml(doc, sArquivo);
        return 0;
    }

    /// <summary>
    /// Loads the file and returns the InnerText of the node that ObterElementoPorAtributo finds for
    /// Extensions, Field, Id and attributeName, or null when it finds none.
    /// </summary>
    internal static string ObterCampoExtensao(string sNomeArquivoXml, string attributeName)
    {
        File.Open(sNomeArquivoXml, FileMode.Open).Close();
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        try
        {
            doc.Load(sNomeArquivoXml);
        }
        catch (XmlException exception)
        {
            // Only XmlException from Load is wrapped with this fixed error code; IO errors pass
            // through unchanged.
            throw new CNFSAUTOException(string.Format("Falha ao carregar o arquivo Xml.\n{0}", exception.Message), -2147216614);
        }
        XmlNode node = ObterElementoPorAtributo("Extensions", "Field", "Id", attributeName, doc);
        if (node != null)
        {
            return node.InnerText;
        }
        return null;
    }

    /// <summary>
    /// Same lookup on an already loaded document, with no file access and no exception wrapping.
    /// </summary>
    internal static string ObterCampoExtensao(XmlDocument xmlDoc, string attributeName)
    {
        XmlNode node = ObterElementoPorAtributo("Extensions", "Field", "Id", attributeName, xmlDoc);
        if (node != null)
        {
            return node.InnerText;
        }
        return null;
    }

    /// <summary>
    /// This overload does nothing and reports 0, while the CConexaoAbrasf, CConexaoAbrasf200,
    /// CConexaoDSFBase and CConexaoProdam overloads throw instead.
    /// </summary>
    internal static unsafe int GravarStatusNFSe(CConexaoNFSe* c, string sArquivo, tagREG_STATUS_NFSE_NFPS* RegNFSeStatus)
    {
        return 0;
    }

    /// <summary>
    /// Turns an HRESULT into an exception: for -2147024882 AfxThrowMemoryException is called first,
    /// and AfxThrowOleException(hr) is reached for every other code.
    /// </summary>
    internal static void LancarExcecaoOle(int hr)
    {
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    /// <summary>
    /// Builds the control file for an RPS file by replacing every case-sensitive "RPS" in the path
    /// with "CONTROL", so lote_RPS_7.xml becomes lote_CONTROL_7.xml. The file holds the five empty
    /// flag elements that ProcessarArquivoControle and GravarStatusControle read later, plus
    /// Lote/ListaRps with the whole RPS document. The RPS file is deleted once the control file is
    /// saved.
    /// </summary>
    internal static unsafe int CriarArquivoControle(CConexaoAbrasf* c, string sArquivo)
    {
        string sControlPathAndFileName;
        File.Open(sArquivo, FileMode.Open).Close();
        string sPathAndFileName = sArquivo;
        sControlPathAndFileName = sArquivo.Replace("RPS", "CONTROL");
        // An existing control file is left as is and only the RPS file is removed, so a repeated
        // run never resets the flags.
        if (File.Exists(sControlPathAndFileName))
        {
            File.Delete(sArquivo);
            return 0;
        }
        XmlDocument docRps = new XmlDocument { XmlResolver = null };
        try
        {
            // Parsing happens before the control file is written, so a malformed RPS leaves no
            // control file behind and the RPS file stays.
            docRps.Load(sArquivo);
        }
        catch (Exception exception)
        {
            throw new CNFSAUTOException(string.Format("Arquivo Xml não é bem-formado ou há algum problema desconhcido.\n{0}", exception.Message), -2147216614);
        }
        // Writes the skeleton and closes the file so that it can be reloaded as a DOM below.
        XmlTextWriter writer = new XmlTextWriter(sControlPathAndFileName, Encoding.UTF8) {
            Formatting = Formatting.Indented
        };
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
        writer.WriteStartElement("Lote");
        writer.WriteStartElement("ListaRps");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.Flush();
        writer.Close();
        XmlDocument docControle = new XmlDocument();
        docControle.Load(sControlPathAndFileName);
        XmlNode nodeListaRps = ObterElemento((CConexaoNFSeBase*) c, "ListaRps", docControle, 0, "");
        if (nodeListaRps != null)
        {
            // ImportNode with deep set to true copies the RPS root and all its descendants into
            // the control document, since a node from another document cannot be appended
            // directly.
            nodeListaRps.AppendChild(docControle.ImportNode(docRps.DocumentElement, true));
        }
        docControle.Save(sControlPathAndFileName);
        // Deletion comes last, so any failure before Save leaves the RPS file in place.
        File.Delete(sPathAndFileName);
        return 0;
    }

    /// <summary>
    /// Passes each child of nodeAux to AdicionarErroEnvioLote. Returns false when nodeAux has no
    /// children or at the first child that fails; errors added before that point stay in
    /// elemListaErros.
    /// </summary>
    internal static unsafe bool AdicionarErrosEnvioLote(CConexaoAbrasf* c, XmlElement elemListaErros, XmlNode nodeAux, XmlDocument docLote)
    {
        if (nodeAux.ChildNodes.Count <= 0)
        {
            return false;
        }
        foreach (XmlNode node in nodeAux.ChildNodes)
        {
            if (!AdicionarErroEnvioLote(c, elemListaErros, node, docLote))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Wraps copies of nodeAux's children in a new ErroEnvioLote element. The element comes from
    /// docLote, so elemListaErros must belong to docLote or AppendChild throws. A childless node
    /// adds nothing and returns false, while a text-only node has one child and passes.
    /// </summary>
    internal static unsafe bool AdicionarErroEnvioLote(CConexaoAbrasf* c, XmlElement elemListaErros, XmlNode nodeAux, XmlDocument docLote)
    {
        if (nodeAux.ChildNodes.Count <= 0)
        {
            return false;
        }
        XmlElement newChild = docLote.CreateElement("ErroEnvioLote");
        foreach (XmlNode node in nodeAux.ChildNodes)
        {
            newChild.AppendChild(CopiarElemento(node, docLote));
        }
        elemListaErros.AppendChild(newChild);
        return true;
    }

    /// <summary>
    /// Finds the provider CNPJ by text search, taking the 14 characters after the first
    /// &lt;Cnpj&gt;, &lt;tipos:Cnpj&gt; or &lt;tc:Cnpj&gt;. The searches run in that order and a
    /// later hit overwrites an earlier one, so &lt;tc:Cnpj&gt; wins when several occur; for
    /// example, &lt;Cnpj&gt; at index 40 reads Substring(46, 14). Returns null when no tag is
    /// found; fewer than 14 characters after the tag throw ArgumentOutOfRangeException.
    /// </summary>
    internal static unsafe string ObterCnpjPrestador(CConexaoAbrasf* c, string sMensagemXML)
    {
        string prestCPFCNPJ = null;
        int iPosCnpj = sMensagemXML.IndexOf("<Cnpj>");
        if (iPosCnpj >= 0)
        {
            prestCPFCNPJ = sMensagemXML.Substring(iPosCnpj + 6, 14);
        }
        int iPosTiposCnpj = sMensagemXML.IndexOf("<tipos:Cnpj>");
        if (iPosTiposCnpj >= 0)
        {
            // The prefix "<tipos:Cnpj>" is 12 characters long, so the value starts at iPosTiposCnpj + 12.
            prestCPFCNPJ = sMensagemXML.Substring(iPosTiposCnpj + 12, 14);
        }
        int iPosTcCnpj = sMensagemXML.IndexOf("<tc:Cnpj>");
        if (iPosTcCnpj >= 0)
        {
            // The prefix "<tc:Cnpj>" is 9 characters long, so the value starts at iPosTcCnpj + 9.
            prestCPFCNPJ = sMensagemXML.Substring(iPosTcCnpj + 9, 14);
        }
        return prestCPFCNPJ;
    }

    /// <summary>
    /// Reads 14 characters starting 0x40 (64) characters after the first "&lt;Cnpj xmlns", so a
    /// match at index 100 reads from 164; any change in the text between the tag start and the
    /// value shifts the read.
    /// </summary>
    internal static unsafe string ObterCnpjPrestadorComNamespace(CConexaoAbrasf* c, string sMensagemXml)
    {
        string prestCPFCNPJ = null;
        int iPosCnpj = sMensagemXml.IndexOf("<Cnpj xmlns");
        if (iPosCnpj >= 0)
        {
            prestCPFCNPJ = sMensagemXml.Substring(iPosCnpj + 0x40, 14);
        }
        return prestCPFCNPJ;
    }

    /// <summary>
    /// Returns 1 only for the exact, case-sensitive codes 92, E92, 180, E180 and I2, and 0 for
    /// anything else, null included.
    /// </summary>
    internal static unsafe int ErroLoteNaoProcessado(CConexaoAbrasf* c, string sMsgErro)
    {
        if (((((sMsgErro != "92") && (sMsgErro != "E92")) && (sMsgErro != "180")) && (sMsgErro != "E180")) && (sMsgErro != "I2"))
        {
            return 0;
        }
        return 1;
    }

    internal static unsafe int GravarStatusNFSe(CConexaoAbrasf* c, string sArquivo, tagREG_STATUS_NFSE_NFPS* RegNFSeStatus)
    {
        throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
    }

    /// <summary>
    /// The CConexaoBrodowski overload returns this same path prefixed with
    /// InfDeclaracaoPrestacaoServico.
    /// </summary>
    internal static unsafe string ObterCaminhoIdentificacaoRps(CConexaoAbrasf200* c)
    {
        return "Rps/IdentificacaoRps";
    }

    /// <summary>
    /// Returns an empty array rather than null, so callers can loop over the result directly.
    /// </summary>
    internal static unsafe string[] ObterElementosAdicionais(CConexaoAbrasf200* c)
    {
        return new string[0];
    }

    /// <summary>
    /// Follows the same steps as the CConexaoAbrasf overload, except that ListaRps is found with
    /// the ObterElemento overload that takes no connection; the load error is captured and rethrown
    /// outside the catch with the same message and code.
    /// </summary>
    internal static unsafe int CriarArquivoControle(CConexaoAbrasf200* c, string sArquivo)
    {
        string sControlPathAndFileName;
        File.Open(sArquivo, FileMode.Open).Close();
        string sPathAndFileName = sArquivo;
        sControlPathAndFileName = sArquivo.Replace("RPS", "CONTROL");
        if (File.Exists(sControlPathAndFileName))
        {
            File.Delete(sArquivo);
            return 0;
        }
        Exception exception = null;
        XmlDocument docRps = new XmlDocument { XmlResolver = null };
        try
        {
            docRps.Load(sArquivo);
        }
        catch (Exception exception1)
        {
            exception = exception1;
        }
        if (exception != null)
        {
            throw new CNFSAUTOException(string.Format("Arquivo Xml não é bem-formado ou há algum problema desconhcido.\n{0}", exception.Message), -2147216614);
        }
        XmlTextWriter writer = new XmlTextWriter(sControlPathAndFileName, Encoding.UTF8) {
            Formatting = Formatting.Indented
        };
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
        writer.WriteStartElement("Lote");
        writer.WriteStartElement("ListaRps");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.Flush();
        writer.Close();
        XmlDocument docControle = new XmlDocument();
        docControle.Load(sControlPathAndFileName);
        XmlNode nodeListaRps = ObterElemento("ListaRps", docControle, 0, string.Empty);
        if (nodeListaRps != null)
        {
            nodeListaRps.AppendChild(docControle.ImportNode(docRps.DocumentElement, true));
        }
        docControle.Save(sControlPathAndFileName);
        File.Delete(sPathAndFileName);
        return 0;
    }

    /// <summary>
    /// Advances one lot using the flags in its control file. An empty ConseguiuEnviarLote, as
    /// CriarArquivoControle writes it, leads to ProcessarEnvioLote. Once that flag is "1" and no
    /// ListaErrosEnvioLote exists, a ConseguiuConsultarNFSe other than "1" leads to
    /// ProcessarConsultaLote. Returns 0 when both flags are "1" or ListaErrosEnvioLote exists, 1 on
    /// the early stops, and otherwise the called step's result.
    /// </summary>
    internal static unsafe int ProcessarArquivoControle(CConexaoAbrasf200* c, string sArquivo)
    {
        // When the flag at offset 32 is non-zero and AguardandoIntervalo() is true, the call skips all processing.
        // This exit comes before the try, so nothing is saved.
        if ((*((int*) (((byte*) c) + 32)) != 0) && AguardandoIntervalo())
        {
            return 1;
        }
        string sFileName = sArquivo;
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        try
        {
            // Opening and closing the file first makes a missing or locked file throw before
            // parsing; the finally block below still runs.
            File.Open(sArquivo, FileMode.Open).Close();
            doc.Load(sArquivo);
            XmlNode nodeLoteInfo = ObterElementoObrigatorio((CConexaoNFSeBase*) c, doc.DocumentElement);
            // A non-zero result from ValidarLote stops processing with 1. This happens before the root
            // name check.
            if (ValidarLote((CConexaoNFSe*) c, doc, nodeLoteInfo) != 0)
            {
                return 1;
            }
            if (nodeLoteInfo.LocalName != "LoteInfo")
            {
                throw new CNFSAUTOException("Elemento raiz do arquivo de controle informado está incorreto", -2147467259);
            }
            XmlNode nodeConseguiuEnviarLote = ObterElemento("ConseguiuEnviarLote", doc, 0, string.Empty);
            // A missing flag is added empty and the call returns 1; the finally block saves it, so
            // the next call takes the send path.
            if (nodeConseguiuEnviarLote == null)
            {
                nodeLoteInfo.AppendChild(doc.CreateElement("ConseguiuEnviarLote"));
                return 1;
            }
            if (nodeConseguiuEnviarLote.InnerText != "1")
            {
                return ProcessarEnvioLote(c, sArquivo, doc);
            }
            if (ObterElemento("ListaErrosEnvioLote", doc, 0, string.Empty) == null)
            {
                XmlNode nodeConseguiuConsultarNFSe = ObterElemento("ConseguiuConsultarNFSe", doc, 0, string.Empty);
                if (nodeConseguiuConsultarNFSe == null)
                {
                    nodeLoteInfo.AppendChild(doc.CreateElement("ConseguiuConsultarNFSe"));
                    return 1;
                }
                if (nodeConseguiuConsultarNFSe.InnerText != "1")
                {
                    return ProcessarConsultaLote(c, doc);
                }
            }
            return 0;
        }
        finally
        {
            // Runs on every exit from the try, returns and exceptions alike, and writes the DOM
            // with any changes made here or by the send and query steps; if the file no longer
            // exists, nothing is written.
            if (File.Exists(sFileName))
            {
                GravarXml(doc, sFileName);
            }
        }
    }

    /// <summary>
    /// Same search as the CConexaoAbrasf overload but without &lt;tc:Cnpj&gt;, so here
    /// &lt;tipos:Cnpj&gt; wins over &lt;Cnpj&gt;.
    /// </summary>
    internal static unsafe string ObterCnpjPrestador(CConexaoAbrasf200* c, string sMensagemXML)
    {
        string prestCPFCNPJ = null;
        int iPosCnpj = sMensagemXML.IndexOf("<Cnpj>");
        if (iPosCnpj >= 0)
        {
            prestCPFCNPJ = sMensagemXML.Substring(iPosCnpj + 6, 14);
        }
        int iPosTiposCnpj = sMensagemXML.IndexOf("<tipos:Cnpj>");
        if (iPosTiposCnpj >= 0)
        {
            prestCPFCNPJ = sMensagemXML.Substring(iPosTiposCnpj + 12, 14);
        }
        return prestCPFCNPJ;
    }

    /// <summary>
    /// Like the CConexaoAbrasf, CConexaoDSFBase and CConexaoProdam overloads, this one throws on
    /// every call and never returns a status.
    /// </summary>
    internal static unsafe int GravarStatusNFSe(CConexaoAbrasf200* c, string sArquivo, tagREG_STATUS_NFSE_NFPS* RegNFSeStatus)
    {
        throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
    }

    internal static unsafe int GravarStatusNFSe(CConexaoDSFBase* c, string sArquivo, tagREG_STATUS_NFSE_NFPS* RegNFSeStatus)
    {
        throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
    }

    internal static unsafe string ObterPrefixoArquivo(CConexaoDSF* c)
    {
        return "nfseDSF_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoDSF* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoDSF* c)
    {
        return "1.00";
    }

    /// <summary>
    /// The schema location holds two space-separated URIs, a namespace followed by its XSD path;
    /// ObterNamespace returns only the first of them.
    /// </summary>
    internal static unsafe string ObterLocalizacaoSchema(CConexaoDSF* c)
    {
        return "http://localhost:8080/WsNFe2/lote http://localhost:8080/WsNFe2/xsd/ReqEnvioLoteRPS.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoDSF* c)
    {
        return "http://localhost:8080/WsNFe2/lote";
    }

    /// <summary>
    /// This and the next three methods forward the message to the matching method of
    /// nflwcf.Belem_Pro.LoteRpsService; Service must be that type or the cast throws
    /// InvalidCastException.
    /// </summary>
    internal static unsafe string EnviarLote(CConexaoBelem* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.Belem_Pro.LoteRpsService) Service).enviar(sMensagemEnvio);
    }

    internal static unsafe string ConsultarLote(CConexaoBelem* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.Belem_Pro.LoteRpsService) Service).consultarLote(sMensagemEnvio);
    }

    internal static unsafe string ConsultarNFSePorRps(CConexaoBelem* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.Belem_Pro.LoteRpsService) Service).consultarNFSeRps(sMensagemEnvio);
    }

    internal static unsafe string CancelarNFSe(CConexaoBelem* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.Belem_Pro.LoteRpsService) Service).cancelar(sMensagemEnvio);
    }

    internal static unsafe string ObterPrefixoArquivo(CConexaoBeloHorizonte* c)
    {
        return "nfseBeloHorizonte_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoBeloHorizonte* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoBeloHorizonte* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoBeloHorizonte* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoBeloHorizonte* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoBeloHorizonte* c)
    {
        return "DataHora";
    }

    internal static unsafe int GravarStatusNFSe(CConexaoProdam* c, string sArquivo, tagREG_STATUS_NFSE_NFPS* RegNFSeStatus)
    {
        throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
    }

    internal static unsafe string ObterPrefixoArquivo(CConexaoBlumenau* c)
    {
        return "nfseBlumenau_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoBlumenau* c)
    {
        return "1";
    }

    internal static unsafe string ObterVersaoDados(CConexaoBlumenau* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoBlumenau* c)
    {
        return "http://nfse.blumenau.sc.gov.br";
    }

    internal static unsafe string ObterNamespace(CConexaoBlumenau* c)
    {
        return "http://nfse.blumenau.sc.gov.br";
    }

    /// <summary>
    /// Blumenau uses no namespace prefix, and its query reply path is absolute from the document
    /// root.
    /// </summary>
    internal static unsafe string ObterPrefixoNamespace(CConexaoBlumenau* c)
    {
        return "";
    }

    internal static unsafe string ObterCaminhoRetornoConsulta(CConexaoBlumenau* c)
    {
        return "/RetornoConsulta/NFe";
    }

    /// <summary>
    /// This hook and DefinirIdLote are empty, so the header and lot elements stay as the caller
    /// built them and no lot id attribute is set.
    /// </summary>
    internal static unsafe void PreencherCabecalho(CConexaoBlumenau* c, XmlElement eCabec)
    {
    }

    internal static unsafe void DefinirIdLote(CConexaoBlumenau* c, XmlElement eLote, string sNumLote)
    {
    }

    internal static unsafe string ObterNamespaceAssinatura(CConexaoBlumenau* c)
    {
        return "";
    }

    /// <summary>
    /// Builds a lookup link from InscricaoPrestador, NumeroNFe and CodigoVerificacao, each found
    /// with ChaveNFe as the fifth argument; hyphens are removed from the code, so AB-CD-EF becomes
    /// ABCDEF. The values are inserted as they are, with no URL encoding.
    /// </summary>
    internal static unsafe string MontarUrlNFSe(CConexaoBlumenau* c, XmlDocument docXML)
    {
        string sInscricaoPrestador = ObterElementoObrigatorio((CConexaoNFSeBase*) c, "InscricaoPrestador", docXML, 0, "ChaveNFe", true).InnerText;
        return string.Format("http://nfse.blumenau.sc.gov.br/bl0101/nfe.aspx?ccm={0}&nf={1}&cod={2}", sInscricaoPrestador, 
            ObterElementoObrigatorio((CConexaoNFSeBase*) c, "NumeroNFe", docXML, 0, "ChaveNFe", true).InnerText, 
            ObterElementoObrigatorio((CConexaoNFSeBase*) c, "CodigoVerificacao", docXML, 0, "ChaveNFe", true).InnerText.Replace("-", ""));
    }

    internal static unsafe string ObterCaminhoIdentificacaoRps(CConexaoBrodowski* c)
    {
        return "InfDeclaracaoPrestacaoServico/Rps/IdentificacaoRps";
    }

    internal static unsafe string ObterPrefixoArquivo(CConexaoBrodowski* c)
    {
        return "nfseBrodowski_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoBrodowski* c)
    {
        return "3";
    }

    internal static unsafe string ObterVersaoDados(CConexaoBrodowski* c)
    {
        return "2.01";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoBrodowski* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoBrodowski* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoBrodowski* c)
    {
        return "DataHora";
    }

    internal static unsafe string ObterPrefixoArquivo(CConexaoCachoeiro* c)
    {
        return "nfseCachoeiro_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoCachoeiro* c)
    {
        return "V2010";
    }

    internal static unsafe string ObterVersaoDados(CConexaoCachoeiro* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoCachoeiro* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoCachoeiro* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    /// <summary>
    /// Lowercases the Id attribute of InfRps for every iEnum; only the exact text "InfRps Id" with
    /// one space matches, and DefinirIdLote below also writes a lowercase id.
    /// </summary>
    internal static unsafe string TratarMensagemEnvio(CConexaoCachoeiro* c, string sMensagemXml, int iEnum, ref string sCabecalhoMsg)
    {
        return sMensagemXml.Replace("InfRps Id", "InfRps id");
    }

    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoCachoeiro* c)
    {
        return "DataHora";
    }

    /// <summary>
    /// Sets id to "Lote_" plus the number, so "15" gives Lote_15; a null element is ignored.
    /// </summary>
    internal static unsafe void DefinirIdLote(CConexaoCachoeiro* c, XmlElement eLote, string sNumLote)
    {
        if (eLote != null)
        {
            eLote.SetAttribute("id", string.Format("Lote_{0}", sNumLote));
        }
    }

    /// <summary>
    /// Turns a lot query into a situation query, sends it through the base ConsultarSituacaoLote
    /// and maps the answer back. The renamed request is written to the ref argument before the
    /// call, so if the call throws or the reply holds &lt;Situacao&gt;4&lt;/Situacao&gt;, the
    /// caller holds the request, not a reply. Otherwise the reply, renamed to
    /// ConsultarLoteRpsResposta, is stored and true is returned.
    /// </summary>
    internal static unsafe bool ConsultarSituacaoLote(CConexaoCachoeiro* c, ref string sXmlConsultaSituacao)
    {
        string xmlStringResposta = sXmlConsultaSituacao.Replace("ConsultarLoteRpsEnvio", "ConsultarSituacaoLoteRpsEnvio");
        sXmlConsultaSituacao = xmlStringResposta;
        xmlStringResposta = ConsultarSituacaoLote((CConexaoNFSeBase*) c, xmlStringResposta);
        if (xmlStringResposta.Contains("<Situacao>4</Situacao>"))
        {
            return false;
        }
        sXmlConsultaSituacao = xmlStringResposta.Replace("ConsultarSituacaoLoteRpsResposta", "ConsultarLoteRpsResposta");
        return true;
    }

    /// <summary>
    /// Same forwarding as the CConexaoBelem methods, but to nflwcf.Campinas_Pro.LoteRpsService; the
    /// CConexaoCampoGrande methods below use nflwcf.CampoGrande_Pro.LoteRpsService.
    /// </summary>
    internal static unsafe string EnviarLote(CConexaoCampinas* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.Campinas_Pro.LoteRpsService) Service).enviar(sMensagemEnvio);
    }

    internal static unsafe string ConsultarLote(CConexaoCampinas* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.Campinas_Pro.LoteRpsService) Service).consultarLote(sMensagemEnvio);
    }

    internal static unsafe string ConsultarNFSePorRps(CConexaoCampinas* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.Campinas_Pro.LoteRpsService) Service).consultarNFSeRps(sMensagemEnvio);
    }

    internal static unsafe string CancelarNFSe(CConexaoCampinas* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.Campinas_Pro.LoteRpsService) Service).cancelar(sMensagemEnvio);
    }

    internal static unsafe string EnviarLote(CConexaoCampoGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.CampoGrande_Pro.LoteRpsService) Service).enviar(sMensagemEnvio);
    }

    internal static unsafe string ConsultarLote(CConexaoCampoGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.CampoGrande_Pro.LoteRpsService) Service).consultarLote(sMensagemEnvio);
    }

    internal static unsafe string ConsultarNFSePorRps(CConexaoCampoGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.CampoGrande_Pro.LoteRpsService) Service).consultarNFSeRps(sMensagemEnvio);
    }

    internal static unsafe string CancelarNFSe(CConexaoCampoGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((nflwcf.CampoGrande_Pro.LoteRpsService) Service).cancelar(sMensagemEnvio);
    }

    /// <summary>
    /// Apart from the file prefix, CConexaoCanoas returns the same values and performs the same
    /// rewrites as CConexaoCachoeiro.
    /// </summary>
    internal static unsafe string ObterPrefixoArquivo(CConexaoCanoas* c)
    {
        return "nfseCanoas_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoCanoas* c)
    {
        return "V2010";
    }

    internal static unsafe string ObterVersaoDados(CConexaoCanoas* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoCanoas* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoCanoas* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string TratarMensagemEnvio(CConexaoCanoas* c, string sMensagemXml, int iEnum, ref string sCabecalhoMsg)
    {
        return sMensagemXml.Replace("InfRps Id", "InfRps id");
    }

    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoCanoas* c)
    {
        return "DataHora";
    }

    internal static unsafe void DefinirIdLote(CConexaoCanoas* c, XmlElement eLote, string sNumLote)
    {
        if (eLote != null)
        {
            eLote.SetAttribute("id", string.Format("Lote_{0}", sNumLote));
        }
    }

    internal static unsafe bool ConsultarSituacaoLote(CConexaoCanoas* c, ref string sXmlConsultaSituacao)
    {
        string xmlStringResposta = sXmlConsultaSituacao.Replace("ConsultarLoteRpsEnvio", "ConsultarSituacaoLoteRpsEnvio");
        sXmlConsultaSituacao = xmlStringResposta;
        xmlStringResposta = ConsultarSituacaoLote((CConexaoNFSeBase*) c, xmlStringResposta);
        if (xmlStringResposta.Contains("<Situacao>4</Situacao>"))
        {
            return false;
        }
        sXmlConsultaSituacao = xmlStringResposta.Replace("ConsultarSituacaoLoteRpsResposta", "ConsultarLoteRpsResposta");
        return true;
    }

    internal static unsafe string ObterPrefixoArquivo(CConexaoContagem* c)
    {
        return "nfseContagem_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoContagem* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoContagem* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoContagem* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoContagem* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    /// <summary>
    /// This extra namespace is a different string from the one ObterNamespace returns for this
    /// connection.
    /// </summary>
    internal static unsafe string ObterNamespaceAbrasf(CConexaoContagem* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    /// <summary>
    /// Contagem names the cancellation timestamp DataHoraCancelamento, while the Belo Horizonte,
    /// Brodowski, Cachoeiro and Canoas overloads return DataHora.
    /// </summary>
    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoContagem* c)
    {
        return "DataHoraCancelamento";
    }

    internal static unsafe void DefinirIdLote(CConexaoContagem* c, XmlElement eLote, string sNumLote)
    {
        if (eLote != null)
        {
            eLote.SetAttribute("id", string.Format("Lote_{0}", sNumLote));
        }
    }

    /// <summary>
    /// This hook and the next three are empty, so the header, lot, query and cancellation elements
    /// stay exactly as the caller built them.
    /// </summary>
    internal static unsafe void PreencherCabecalho(CConexaoContagem* c, XmlElement eCabec)
    {
    }

    internal static unsafe void PreencherEnvioLote(CConexaoContagem* c, XmlElement eEnvioLote)
    {
    }

    internal static unsafe void PreencherConsulta(CConexaoContagem* c, XmlElement eConsulta, int iEnum)
    {
    }

    internal static unsafe void PreencherCancelamento(CConexaoContagem* c, XmlElement eCancelar)
    {
    }

    internal static unsafe string ObterPrefixoArquivo(CConexaoCuritiba* c)
    {
        return "nfseCuritiba_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoCuritiba* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoCuritiba* c)
    {
        return "1.00";
    }

    /// <summary>
    /// Here the schema location is the XML Schema instance namespace URI, a different string from
    /// the one ObterNamespace returns.
    /// </summary>
    internal static unsafe string ObterLocalizacaoSchema(CConexaoCuritiba* c)
    {
        return "http://www.w3.org/2001/XMLSchema-instance";
    }

    internal static unsafe string ObterNamespace(CConexaoCuritiba* c)
    {
        return "http://www.e-governeapps2.com.br/";
    }
}
