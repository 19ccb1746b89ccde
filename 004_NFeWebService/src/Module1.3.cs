using System;
using System.IO;
using System.EnterpriseServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;

using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Microsoft.VisualC;
using System.Web.Services.Protocols;
using ADODB;
using selrovia;
using System.Xml.Xsl;

internal partial class Module1
{

    /// <summary>
    /// Returns 1 without touching the file when the flag at offset 32 is set and ern() reports
    /// true; 0 means the control file was processed.
    /// </summary>
    internal static unsafe int cye(CConexaoIPMBase* c, string sArquivo)
    {
        if (*(int*)((byte*)c + 32) != 0 && ern())
        {
            return 1;
        }

        XmlDocument docLote = new XmlDocument();
        try
        {
            XmlNode eCabec;

            // Opening and closing the file first makes a missing or locked file fail here, before
            // anything is parsed.
            System.IO.File.Open(sArquivo, System.IO.FileMode.Open).Close();

            docLote.Load(sArquivo);

            eCabec = dbw((CConexaoNFSeBase*)c, docLote.DocumentElement);
            if (eCabec.LocalName != "LoteInfo")
            {
                throw new CNFSAUTOException("Elemento raiz do arquivo de controle informado está incorreto",
                           -2147467259);
            }

            XmlNode nodeConseguiuEnviarLote = docLote.SelectSingleNode("/LoteInfo/ConseguiuEnviarLote");
            // Control files written without this flag get it added as an empty element and the
            // call stops with 1. The finally block still saves the file, so the next call finds
            // the flag and sends the batch.
            if (nodeConseguiuEnviarLote == null)
            {
                // Padroniza contorle atualizado em versões anteriores
                eCabec.AppendChild(docLote.CreateElement("ConseguiuEnviarLote"));
                return 1;
            }

            // The batch is sent only while the flag is not "1". This keeps a batch that was
            // already accepted from being sent twice.
            if (nodeConseguiuEnviarLote.InnerText != "1")
            {
                string sRetorno = dbm((CConexaoNFSeBase*)c, cyb(c, sArquivo));
                if (string.IsNullOrEmpty(sRetorno))
                {
                    throw new CNFSAUTOException("O Web Service não retornou uma resposta plausível.",
                                      -2147467259);
                }
                // The flag is set before the reply is parsed. An unreadable reply is still written
                // as an error below, and the batch is never resent.
                nodeConseguiuEnviarLote.InnerText = "1"; //Flaga que conseguiu enviar Lote        

                XmlDocument docRetorno = new XmlDocument();
                bool bException = true;
                try
                {
                    docRetorno.LoadXml(sRetorno);
                    bException = false;
                }
                catch (Exception)
                {

                }

                // A reply that is not XML is stored whole as one error text.
                if (!bException)
                {
                    if (docRetorno.DocumentElement.Name != "retorno")
                    {
                        throw new CNFSAUTOException("O Web Service não retornou uma resposta plausível.",
                                          -2147467259);
                    }

                    XmlNodeList nodesMensagem = docRetorno.SelectNodes("/retorno/mensagem/codigo");
                    // Each message code is handled on its own. A success copies the invoice
                    // fields, and any other code becomes an Erro entry, so one reply can add both.
                    foreach (XmlNode nodeMensagem in nodesMensagem)
                    {
                        if (nodeMensagem.InnerText == "00001 - Sucesso")
                        {
                            // Every field is required here. dbw throws when any of them is missing
                            // from the reply.
                            XmlNode nodeNumNFSe = dbw((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/numero_nfse"));
                            XmlNode nodeSerieNFSe = dbw((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/serie_nfse"));
                            XmlNode nodeDataNFSe = dbw((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/data_nfse"));
                            XmlNode nodeHoraNFSe = dbw((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/hora_nfse"));
                            XmlNode nodeLinkNFSe = dbw((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/link_nfse"));
                            XmlNode nodeCodigoVerificadorNFSe = dbw((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/cod_verificador_autenticidade"));

                            cyi(c, eCabec, docLote, "NumeroNFSe", nodeNumNFSe.InnerText);
                            cyi(c, eCabec, docLote, "SerieNFSe", nodeSerieNFSe.InnerText);
                            cyi(c, eCabec, docLote, "DataNFSe", nodeDataNFSe.InnerText);
                            cyi(c, eCabec, docLote, "HoraNFSe", nodeHoraNFSe.InnerText);
                            cyi(c, eCabec, docLote, "LinkNFSe", nodeLinkNFSe.InnerText);
                            cyi(c, eCabec, docLote, "CodigoVerificadorNFSe", nodeCodigoVerificadorNFSe.InnerText);
                        }
                        else
                        {
                            cyj(c, docLote, nodeMensagem.InnerText);
                        }
                    }
                }
                else
                {
                    cyj(c, docLote, sRetorno);
                }
            }

            return 0;
        }
        finally
        {
            // The document is saved back in every case, including after an exception, as long as
            // the file still exists. Flags and errors set before a failure are kept.
            if (System.IO.File.Exists(sArquivo))
            {
                err(docLote, sArquivo);
            }
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cyi(CConexaoIPMBase* c, XmlNode node, XmlDocument doc, string sElementTag,
               string sElementValue)
    {
        // Cria os elementos do Xml para Protocolo da Operacao 
        XmlElement elementHash = doc.CreateElement(sElementTag);
        // Each call appends a new element, so calling it twice with the same tag leaves two
        // entries.
        XmlNode elementHashValue = doc.CreateTextNode(sElementValue);

        elementHash.AppendChild(elementHashValue);

        node.AppendChild(elementHash);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cyj(CConexaoIPMBase* c, XmlDocument docLote, string sElementValue)
    {

        // The error list is created on first use, so older control files without it still accept
        // errors.
        XmlNode eErrosEnvioLote = docLote.SelectSingleNode("/LoteInfo/ErroEnvioLote");
        if (null == eErrosEnvioLote)
        {
            // Padroniza contorle atualizado em versões anteriores
            XmlElement eErros = docLote.CreateElement("ErroEnvioLote");
            dbw((CConexaoNFSeBase*)c, docLote.SelectSingleNode("/LoteInfo")).AppendChild(eErros);
            eErrosEnvioLote = docLote.SelectSingleNode("/LoteInfo/ErroEnvioLote");
            // Returns false only if the list still cannot be found after it was added.
            if (null == eErrosEnvioLote)
                return false;
        }

        // Cria os elementos do Xml para Protocolo da Operacao 
        XmlElement eMsgErro = docLote.CreateElement("Erro");
        eMsgErro.AppendChild(docLote.CreateTextNode(sElementValue));
        eErrosEnvioLote.AppendChild(eMsgErro);
        return true;
    }

    internal static unsafe string cym(CConexaoItajai* c)
    {
        return "nfseItajai_v";
    }

    internal static unsafe string cyn(CConexaoItajai* c)
    {
        return "1.00";
    }

    internal static unsafe string cyo(CConexaoItajai* c)
    {
        return "1.00";
    }

    internal static unsafe string cyp(CConexaoItajai* c)
    {
        return "http://www.publica.inf.br";
    }

    internal static unsafe string cyq(CConexaoItajai* c)
    {
        return "http://www.publica.inf.br";
    }

    internal static unsafe string cyu(CConexaoItajai* c)
    {
        return "DataHoraCancelamento";
    }
    internal static unsafe string cyy(CConexaoItajai* c, XmlDocument docXML)
    {
        // All three values are required, and dbw throws when one is missing.
        XmlNode elemIdPrestador = dbw((CConexaoNFSeBase*)c, "Cnpj", docXML, 0, "IdentificacaoPrestador", true);
        string sCnpj = elemIdPrestador.InnerText;

        XmlNode elemNroNFSE = dbw((CConexaoNFSeBase*)c, "Numero", docXML, 0, "InfNfse", true);
        // The first four characters of the invoice number are dropped before they go into the
        // link. Numbers shorter than four characters throw.
        string sNrNFSE = elemNroNFSE.InnerText.Substring(4);

        XmlNode elemCodVerificador = dbw((CConexaoNFSeBase*)c, "CodigoVerificacao", docXML, 0, "InfNfse", true);
        string sCodAutentica = elemCodVerificador.InnerText;

        return string.Format("http://nfse.itajai.sc.gov.br/nfse/jsp/nfs/nfp/externo/consulta.jsp?cnpj_cpf={0}&numero={1}&chave_validacao={2}", sCnpj, sNrNFSE, sCodAutentica);
    }
    internal static unsafe string czi(CConexaoJuizDeFora* c)
    {
        return "nfseJuizDeFora_v";
    }

    internal static unsafe string czj(CConexaoJuizDeFora* c)
    {
        return "1.00";
    }

    internal static unsafe string czk(CConexaoJuizDeFora* c)
    {
        return "1.00";
    }

    internal static unsafe string czl(CConexaoJuizDeFora* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string czm(CConexaoJuizDeFora* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string czq(CConexaoJuizDeFora* c)
    {
        return "DataHora";
    }
    internal static unsafe string czz(CConexaoMacae* c)
    {
        return "nfseMacae_v";
    }

    internal static unsafe string daa(CConexaoMacae* c)
    {
        return "1.00";
    }

    internal static unsafe string dab(CConexaoMacae* c)
    {
        return "1.00";
    }

    internal static unsafe string dac(CConexaoMacae* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string dad(CConexaoMacae* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string dah(CConexaoMacae* c)
    {
        return "DataHora";
    }

    internal static unsafe void daj(CConexaoMacae* c, XmlElement eLote, string sNumLote)
    {
        if (null != eLote)
        {
            // Gives the batch an Id of the form Lote_<number>. For example, batch 15 becomes
            // "Lote_15".
            eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
        }
    }
    internal static unsafe string dau(CConexaoNatal* c)
    {
        return "nfseNatal_v";
    }

    internal static unsafe string dav(CConexaoNatal* c)
    {
        return "1.00";
    }

    internal static unsafe string daw(CConexaoNatal* c)
    {
        return "1.00";
    }

    internal static unsafe string dax(CConexaoNatal* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string day(CConexaoNatal* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe void daz(CConexaoNatal* c, XmlElement eCabec)
    {
    }

    internal static unsafe void dba(CConexaoNatal* c, XmlElement eLote, string sNumLote)
    {
    }

    internal static unsafe string dbb(CConexaoNatal* c)
    {
        return "";
    }

    internal static unsafe int dbk(CConexaoNFSeBase* c)
    {
        // Releases the master record held at offset 5444 of the connection.
        RELEASE_REG_NFE_MESTRE_NFSNFEPS((tagREG_NFE_MESTRE_NFSNFEPS*)((byte*)c + 5444));
        return 0;
    }
    /// <summary>
    /// Turns a missing node into the standard exception, so callers can use the result without a
    /// null check.
    /// </summary>
    internal static unsafe XmlNode dbw(CConexaoNFSeBase* c, XmlNode node)
    {
        if (null == node)
        {
            throw new CNFSAUTOException("Não foi possível encontrar o elemento raiz do arquivo de controle",
                -2147467259);
        }
        return node;
    }

    internal static unsafe XmlNode dbw(CConexaoNFSeBase* c, string str, XmlDocument doc, int index, string strParent, [MarshalAs(UnmanagedType.U1)] bool bExceptIfNoExists)
    {
        XmlNode node = ero(str, doc, index, strParent);
        // Throws only when asked to. Otherwise a missing element comes back as null, the same as
        // dbx.
        if (null == node && bExceptIfNoExists)
        {
            throw new CNFSAUTOException(string.Format("Não foi possível encontrar o elemento \"{0}\" na posição \"{1}\" no documento de elemento raiz \"{2}\".", str, index, doc.DocumentElement.Name),
                -2147467259);
        }

        return node;
    }
    internal static unsafe XmlNode dbx(CConexaoNFSeBase* c, string str, XmlDocument doc, int index, string strParent)
    {
        return ero(str, doc, index, strParent);
    }

    internal static unsafe int dce(cy* c)
    {
        return *(int*)((byte*)c + 8);
    }

    internal static unsafe sbyte* dcg(cy* c)
    {
        return (sbyte*)(*(int*)((byte*)c + 4));
    }

    internal static unsafe void dci(cy* c, CArchive* ar)
    {
        // Bit 0 of the archive flags decides the direction. When it is clear the archive is
        // writing: the count goes out first, then the bytes.
        bool bGravando = ((*(int*)((byte*)ar + 24) & 1) == 0);
        if (bGravando)
        {
            ewk(ar, (uint)(*(int*)((byte*)c + 8)));
        }
        else
        {
            // When reading, the stored count comes first and dcf resizes the buffer to it, so dck
            // then has room for exactly that many bytes.
            uint nTamanho = ewj(ar);
            dcf(c, (int)nTamanho, -1);
        }
        dck(ar, (sbyte*)(*(int*)((byte*)c + 4)), *(int*)((byte*)c + 8));
    }

    internal static unsafe void dck(CArchive* ar, sbyte* pElements, int nCount)
    {
        // A null buffer is only accepted when the count is zero.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }


        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint nRestante = (uint)nCount;
            sbyte* pAtual = pElements;
            // Each transfer is capped at 2147483647 bytes. For example, 3000000000 bytes go out as
            // 2147483647 and then 852516353.
            if ((uint)nCount > 0u)
            {
                do
                {
                    uint nBloco;
                    if (nRestante >= 2147483647u)
                    {
                        nBloco = 2147483647u;
                    }
                    else
                    {
                        nBloco = nRestante;
                    }
                    ewh(ar, (void*)pAtual, nBloco);
                    nRestante = nRestante - nBloco;
                    pAtual = pAtual + nBloco;
                }
                while (nRestante > 0u);
            }
            return;
        }
        uint nFaltante = (uint)nCount;
        sbyte* pDestino = pElements;
        if ((uint)nCount <= 0u)
        {
            return;
        }

        do
        {
            uint nLido;
            if (nFaltante >= 2147483647u)
            {
                nLido = 2147483647u;
            }
            else
            {
                nLido = nFaltante;
            }
            // A short read means the archive ended early, and an archive exception is thrown
            // instead of returning a partly filled buffer.
            if (ewi(ar, (void*)pDestino, nLido) != nLido)
            {
                AfxThrowArchiveException(3, 0);
                break;
            }
            nFaltante = nFaltante - nLido;
            pDestino = pDestino + nLido;
        }
        while (nFaltante > 0u);
    }

    /// <summary>
    /// Rebuilds the whole table of 32-bit words that starts at offset 4. Each word keeps the top
    /// bit of one word and the low 31 bits of the next; the result is shifted and, when odd, also
    /// XORed with the constant.
    /// </summary>
    internal static unsafe void dcl(std.tr1.cw* c)
    {
        byte* pEstado = (byte*)c + 2500;
        // The first 227 words mix with the word 397 positions ahead.
        uint nContador = 227u;
        do
        {
            byte* pProximo = pEstado + 4;
            uint nValor = (uint)((*(int*)pProximo ^ *(int*)pEstado) & int.MaxValue ^ *(int*)pEstado);
            uint nMatriz;
            if ((nValor & 1u) == 0u)
            {
                nMatriz = 0u;
            }
            else
            {
                nMatriz = 2567483615u;
            }
            *(int*)(pEstado - 2496) = *(int*)(pEstado + 1588) ^ (int)(nValor >> 1) ^ (int)nMatriz;
            pEstado = pProximo;
            nContador = nContador - 1u;
        }
        while (nContador > 0u);

        byte* pSegundo = (byte*)c + 3408;
        // The next 396 words wrap round and mix with words from the start of the table. 227 + 396
        // + 1 = 624 words in all.
        uint nRestante = 396u;
        do
        {
            byte* pProximo = pSegundo + 4;
            uint nValor = (uint)((*(int*)pSegundo ^ *(int*)pProximo) & int.MaxValue ^ *(int*)pSegundo);
            uint nMatriz;
            if ((nValor & 1u) == 0u)
            {
                nMatriz = 0u;
            }
            else
            {
                nMatriz = 2567483615u;
            }
            *(int*)(pSegundo - 2496) = *(int*)(pSegundo - 3404) ^ (int)(nValor >> 1) ^ (int)nMatriz;
            pSegundo = pProximo;
            nRestante = nRestante - 1u;
        }
        while (nRestante > 0u);

        byte* pBase = (byte*)c;
        // The last word pairs with the first word to close the cycle.
        uint nUltimo = (uint)((*(int*)(pBase + 4992) ^ *(int*)(pBase + 4)) & int.MaxValue ^ *(int*)(pBase + 4992));
        uint nMatrizFinal;
        if ((nUltimo & 1u) == 0u)
        {
            nMatrizFinal = 0u;
        }
        else
        {
            nMatrizFinal = 2567483615u;
        }
        *(int*)(pBase + 2496) = *(int*)(pBase + 1588) ^ (int)(nUltimo >> 1) ^ (int)nMatrizFinal;
        *(int*)c = 0;
    }

    internal static unsafe void dcm(std.tr1.cw* c)
    {
        byte* pEstado = (byte*)c + 1592;
        // The same 624-word rebuild, done as 104 groups of 6 words (104 × 6 = 624). The results
        // are written 908 bytes past each source word.
        uint nBlocos = 104u;
        do
        {
            for (int i = 0; i < 6; i++)
            {
                byte* pItem = pEstado + i * 4;
                uint nAnterior = (uint)(*(int*)(pItem - 1588));
                uint nAtual = (uint)(*(int*)(pItem - 1584));
                uint nValor = (nAtual ^ nAnterior) & 2147483647u ^ nAnterior;
                uint nMatriz;
                if ((nValor & 1u) == 0u)
                {
                    nMatriz = 0u;
                }
                else
                {
                    nMatriz = 2567483615u;
                }
                *(int*)(pItem + 908) = *(int*)pItem ^ (int)(nValor >> 1) ^ (int)nMatriz;
            }
            pEstado = pEstado + 24;
            nBlocos = nBlocos - 1u;
        }
        while (nBlocos > 0u);
    }


    internal static unsafe void dco(std.cq* c)
    {
        // A capacity of 16 or more at offset 20 means the text lives in a heap buffer that must be
        // freed. Below that, the characters are stored inside the object.
        bool bAlocado = (16u <= (uint)(*(int*)((byte*)c + 20)));
        if (bAlocado)
        {
            delete((void*)(*(int*)c));
        }
        *(int*)((byte*)c + 20) = 15;
        *(int*)((byte*)c + 16) = 0;
        *(sbyte*)c = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool dcp(std.cq* c, sbyte* _Ptr)
    {
        // The start address depends on the same capacity rule: the heap buffer or the object
        // itself.
        sbyte* pInicio = (16u <= (uint)(*(int*)((byte*)c + 20))) ? (sbyte*)(*(int*)c) : (sbyte*)c;
        // True only for a non-null pointer inside the used length, from the first character up to
        // but not including the end.
        return null != _Ptr && _Ptr >= pInicio && pInicio + *(int*)((byte*)c + 16) > _Ptr;
    }

    internal static unsafe string dcx(CConexaoNiteroi* c)
    {
        return "nfseNiteroi_v";
    }

    internal static unsafe string dcy(CConexaoNiteroi* c)
    {
        return "1.00";
    }

    internal static unsafe string dcz(CConexaoNiteroi* c)
    {
        return "1.00";
    }

    internal static unsafe string dda(CConexaoNiteroi* c)
    {
        return "http://www.abrasf.org.br/nfse";
    }

    internal static unsafe string ddb(CConexaoNiteroi* c)
    {
        return "http://www.abrasf.org.br/nfse";
    }

    internal static unsafe string ddf(CConexaoNiteroi* c)
    {
        return "DataHora";
    }

    internal static unsafe void ddh(CConexaoNiteroi* c, XmlElement eLote, string sNumLote)
    {
        if (null != eLote)
            eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
    }

    internal static unsafe SoapHttpClientProtocol dds(CConexaoNovoHamburgo* c)
    {
        return new selrovia.NovoHamburgo_Pro.Servicos();
    }

    internal static unsafe string ddt(CConexaoNovoHamburgo* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.NovoHamburgo_Pro.Servicos)Service).RecepcionarLoteRps(sMensagemEnvio);
    }

    internal static unsafe string ddu(CConexaoNovoHamburgo* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.NovoHamburgo_Pro.Servicos)Service).ConsultarLoteRps(sMensagemEnvio);
    }

    internal static unsafe string ddv(CConexaoNovoHamburgo* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.NovoHamburgo_Pro.Servicos)Service).ConsultaNFSePorRPS(sMensagemEnvio);
    }

    internal static unsafe string ddw(CConexaoNovoHamburgo* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.NovoHamburgo_Pro.Servicos)Service).CancelarNfse(sMensagemEnvio);
    }

    internal static unsafe string ddx(CConexaoNovoHamburgo* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.NovoHamburgo_Pro.Servicos)Service).ConsultarUrlVisualizacaoNfse(sMensagemEnvio);
    }
    internal static unsafe string ddz(CConexaoPontaGrossa* c)
    {
        return "nfsePontaGrossa_v";
    }

    internal static unsafe string dea(CConexaoPontaGrossa* c)
    {
        // This city reports a schema version of "3" and a version of "2.00". The other cities use
        // "1.00" for both.
        return "3";
    }

    internal static unsafe string deb(CConexaoPontaGrossa* c)
    {
        return "2.00";
    }

    internal static unsafe string dec(CConexaoPontaGrossa* c)
    {
        return "http://iss.pontagrossa.pr.gov.br/Arquivos/nfse.xsd";
    }

    internal static unsafe string ded(CConexaoPontaGrossa* c)
    {
        return "http://iss.pontagrossa.pr.gov.br/Arquivos/nfse.xsd";
    }

    internal static unsafe string deh(CConexaoPontaGrossa* c)
    {
        return "DataHora";
    }
    internal static unsafe string der(CConexaoPortoAlegre* c)
    {
        return "nfsePortoAlegre_v";
    }

    internal static unsafe string des(CConexaoPortoAlegre* c)
    {
        return "1.00";
    }

    internal static unsafe string deu(CConexaoPortoAlegre* c)
    {
        return "1.00";
    }

    internal static unsafe string dev(CConexaoPortoAlegre* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string dew(CConexaoPortoAlegre* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string dfa(CConexaoPortoAlegre* c)
    {
        return "DataHora";
    }

    internal static unsafe string dfn(CConexaoISSNetOnline* c)
    {
        return "DataHora";
    }

    internal static unsafe void dfp(CConexaoISSNetOnline* c, XmlElement eLote, string sNumLote)
    {
        if (null != eLote)
        {
            // This service uses a lowercase "id" attribute, unlike the "Id" set by the other
            // cities.
            eLote.SetAttribute("id", String.Format("Lote_{0}", sNumLote));
        }
    }

    internal static unsafe string dfw(CConexaoISSNetOnline* c, string sRespostaMsg)
    {
        // Only the "tc:" prefix is stripped from element tags. Namespace declarations and prefixed
        // attributes are left unchanged.
        return sRespostaMsg.Replace("<tc:", "<").Replace("</tc:", "</");
    }

    internal static unsafe string dfz(CConexaoISSNetOnline* c, string sRespostaMsg)
    {
        return sRespostaMsg.Replace("<tc:", "<").Replace("</tc:", "</");
    }
    internal static unsafe string dge(CConexaoISSNetOnline* c, string sMensagemXml, int iEnum)
    {
        switch (iEnum)
        {
            // Operations 1 and 2 get the prefix stripped, operation 6 returns only the view URL,
            // and all other operations return the message unchanged.
            case 1:
            case 2:
                {
                    sMensagemXml = sMensagemXml.Replace("<tc:", "<");
                    sMensagemXml = sMensagemXml.Replace("</tc:", "</");
                    break;
                }
            case 6:
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(sMensagemXml);

                    // Operation 6 throws when the reply has no UrlVisualizacao.
                    return dbw((CConexaoNFSeBase*)c, "UrlVisualizacao", doc, 0, "ConsultarUrlVisualizacaoNfseResposta", true).InnerText;
                }
        }
        return sMensagemXml;
    }

    internal static unsafe SoapHttpClientProtocol dgj(CConexaoPraiaGrande* c)
    {
        return new selrovia.PraiaGrande_Pro.Servicos();
    }

    internal static unsafe string dgk(CConexaoPraiaGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.PraiaGrande_Pro.Servicos)Service).RecepcionarLoteRps(sMensagemEnvio);
    }

    internal static unsafe string dgl(CConexaoPraiaGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.PraiaGrande_Pro.Servicos)Service).ConsultarLoteRps(sMensagemEnvio);
    }

    internal static unsafe string dgm(CConexaoPraiaGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.PraiaGrande_Pro.Servicos)Service).ConsultaNFSePorRPS(sMensagemEnvio);
    }

    internal static unsafe string dgn(CConexaoPraiaGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.PraiaGrande_Pro.Servicos)Service).CancelarNfse(sMensagemEnvio);

    }

    internal static unsafe string dgo(CConexaoPraiaGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.PraiaGrande_Pro.Servicos)Service).ConsultarUrlVisualizacaoNfse(sMensagemEnvio);
    }

    internal static unsafe string dgq(CConexaoProdam* c)
    {
        return "/RetornoConsulta/NFe";
    }


    internal static unsafe int dgu(CConexaoProdam* c, string sArquivo)
    {

        //Grafa arquivo de Controle
        string newFile;
        XmlDocument docLote;
        XmlTextWriter xmlWriter;

        XmlNode xmlLoteElement;

        System.IO.File.Open(sArquivo, System.IO.FileMode.Open).Close();

        // Renomeia RPS de lote como arquivo de controle
        newFile = sArquivo.Replace("RPS", "CONTROL");

        // When a control file for this batch already exists, the RPS file is only deleted. The
        // control file is left as it is so its flags are not reset.
        if (System.IO.File.Exists(newFile))
        {
            System.IO.File.Delete(sArquivo);
            return 0;
        }

        docLote = new XmlDocument();
        try
        {
            docLote.Load(sArquivo);
        }
        catch (Exception exXml)
        {
            // Lança excessão de Xml mal formada
            throw new CNFSAUTOException(string.Format("Arquivo Xml não é bem-formado ou há algum problema desconhcido.\n{0}", exXml.Message),
                                     -2147216614);
        }

        //Cria o xml de controle
        xmlWriter = new XmlTextWriter(newFile, Encoding.UTF8);
        xmlWriter.Formatting = Formatting.Indented;

        xmlWriter.WriteStartElement("LoteInfo");

        //Informações de Controle
        xmlWriter.WriteStartElement("ConseguiuEnviarLote");
        xmlWriter.WriteEndElement();
        xmlWriter.WriteStartElement("ConseguiuConsultarNFSe");
        xmlWriter.WriteEndElement();
        xmlWriter.WriteStartElement("GravouStatusFT");
        xmlWriter.WriteEndElement();
        xmlWriter.WriteStartElement("GravouProtocolo");
        xmlWriter.WriteEndElement();
        xmlWriter.WriteStartElement("TentouEnviarEmail");
        xmlWriter.WriteEndElement();

        xmlWriter.WriteEndElement();

        xmlWriter.Flush();
        xmlWriter.Close();

        //Move nó de lote para Xml de controle
        XmlDocument docControle = new XmlDocument();
        docControle.Load(newFile);

        xmlLoteElement = ero("LoteInfo", docControle, 0, string.Empty);
        if (null != xmlLoteElement)
        {
            // The whole batch document is copied under LoteInfo, so the control file holds both
            // the flags and the batch.
            xmlLoteElement.AppendChild(docControle.ImportNode(docLote.DocumentElement, true));
        }
        docControle.Save(newFile);

        //Apagar Arquivo RPS    
        System.IO.File.Delete(sArquivo);

        return 0;
    }

    internal static unsafe string dha(CConexaoProdam* c, string sArquivoControle)
    {
        XmlDocument xmlDocLote = new XmlDocument();

        xmlDocLote.Load(sArquivoControle);

        String sCNPJEmitente;
        XmlNode nodeSerie;

        // Uses the first child of CPFCNPJRemetente, which may be either CNPJ or CPF.
        sCNPJEmitente = dbw((CConexaoNFSeBase*)c, "CPFCNPJRemetente", xmlDocLote, 0, "Cabecalho", true).ChildNodes[0].InnerText;
        String sInscricaoMunicip = dbw((CConexaoNFSeBase*)c, "InscricaoPrestador", xmlDocLote, 0, "ChaveRPS", true).InnerText;


        // The RPS series is optional and becomes an empty string when the element is missing.
        // Prestador registration and RPS number must exist.
        nodeSerie = dbx((CConexaoNFSeBase*)c, "SerieRPS", xmlDocLote, 0, "ChaveRPS");
        String sNumSerieRPS;
        if (null != nodeSerie)
        {
            sNumSerieRPS = nodeSerie.InnerText;
        }
        else
        {
            sNumSerieRPS = "";
        }

        String sNumRPS = dbw((CConexaoNFSeBase*)c, "NumeroRPS", xmlDocLote, 0, "ChaveRPS", true).InnerText;

        return dha(c,
            sCNPJEmitente,
            sInscricaoMunicip,
            sNumSerieRPS,
            sNumRPS);

    }

    // Trata tag retorno do prodam para erros
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool dhf(CConexaoProdam* c, string sTag, XmlElement elemListaErros, XmlDocument docResposta, XmlDocument docLote)
    {
        // Every direct child with the given tag becomes one Erro element that holds only its
        // Codigo and Descricao children. Other children are skipped.
        var docElement = docResposta.DocumentElement;
        if (null != docElement)
        {
            if (docElement.ChildNodes.Count > 0)
            {
                foreach (XmlNode childNode in docElement.ChildNodes)
                {
                    if (childNode.LocalName == sTag)
                    {
                        XmlElement elemErro = docLote.CreateElement("Erro");
                        foreach (XmlNode childNodeErro in childNode.ChildNodes)
                        {
                            if (childNodeErro.Name == "Codigo" || childNodeErro.Name == "Descricao")
                            {
                                elemErro.AppendChild(erq(childNodeErro, docLote));
                            }
                        }
                        elemListaErros.AppendChild(elemErro);
                    }
                }
            }
        }

        // Always returns false, whether or not errors were found.
        return false;
    }

    internal static string dhg(string sTexto, X509Certificate2 cer)
    {
        // The certificate must carry an RSA private key of this provider type. Any other key makes
        // the cast throw.
        RSAPKCS1SignatureFormatter rsaFormatter = new RSAPKCS1SignatureFormatter(((RSACryptoServiceProvider)cer.PrivateKey));
        // The text is hashed as ASCII, so characters outside ASCII become '?' before hashing and
        // the signature covers that altered text.
        byte[] hash = new SHA1CryptoServiceProvider().ComputeHash(Encoding.ASCII.GetBytes(sTexto));
        rsaFormatter.SetHashAlgorithm("SHA1");
        return Convert.ToBase64String(rsaFormatter.CreateSignature(hash));
    }


    internal static unsafe string dhh(CConexaoProdam* c, string sMensagemXML)
    {
        string id = null;

        // 24 is the length of "<CPFCNPJRemetente><CNPJ>", so the 14 characters right after the
        // opening CNPJ tag are taken. Returns null when the tag is absent, and throws when fewer
        // than 14 characters follow.
        int iPosInicio = sMensagemXML.IndexOf("<CPFCNPJRemetente><CNPJ>");
        if (-1 < iPosInicio)
        {
            id = sMensagemXML.Substring(iPosInicio + 24, 14);
        }

        return id;
    }

    internal static unsafe string dhl(CConexaoRioDasOstras* c)
    {
        return "nfseRioDasOstras_v";
    }

    internal static unsafe string dhm(CConexaoRioDasOstras* c)
    {
        return "1.00";
    }

    internal static unsafe string dhn(CConexaoRioDasOstras* c)
    {
        return "1.00";
    }

    internal static unsafe string dho(CConexaoRioDasOstras* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }
}
