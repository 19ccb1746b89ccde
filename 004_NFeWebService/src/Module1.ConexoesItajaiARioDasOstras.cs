/*
 * Holds helpers for several municipal NFS-e connections: fixed schema, namespace and file-prefix
 * strings for each connection type, lote Id attributes, SOAP proxy dispatch and reply clean-up.
 * Overloads are chosen by the pointer type passed as the first argument. ProcessarArquivoControle
 * drives one control file: it loads it, sends the lote when ConseguiuEnviarLote is not "1", and
 * writes the returned NFS-e fields or error texts back into the same file from its finally block.
 * The Prodam CriarArquivoControle builds a control file of the same LoteInfo shape from an RPS
 * file. The remaining helpers read raw structures at fixed byte offsets: archive serialization of
 * a char array, release and range tests on a text buffer, and the regeneration passes of a
 * std.tr1.mersenne_twister state.
 */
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
    /// Returns 1 without touching the file when the flag at offset 32 is set and AguardandoIntervalo() reports
    /// true; 0 means the control file was processed.
    /// </summary>
    internal static unsafe int ProcessarArquivoControle(CConexaoIPMBase* c, string sArquivo)
    {
        // This test sits outside the try, so the finally below, which rewrites the file, does not
        // run on this exit.
        if (*(int*)((byte*)c + 32) != 0 && AguardandoIntervalo())
        {
            return 1;
        }

        // Created before the try so the finally can reach it on every later exit, including
        // exceptions thrown while loading or sending.
        XmlDocument docLote = new XmlDocument();
        try
        {
            XmlNode eCabec;

            // File.Open with only a FileMode requests read/write access with no sharing, so a
            // missing file or one held open elsewhere throws here before any parsing; the handle
            // is closed at once.
            System.IO.File.Open(sArquivo, System.IO.FileMode.Open).Close();

            docLote.Load(sArquivo);

            eCabec = ObterElementoObrigatorio((CConexaoNFSeBase*)c, docLote.DocumentElement);
            // Only a LoteInfo root is accepted; any other root name throws with the same error
            // code used by the other checks in this file.
            if (eCabec.LocalName != "LoteInfo")
            {
                throw new CNFSAUTOException("Elemento raiz do arquivo de controle informado está incorreto",
                           -2147467259);
            }

            // An absolute path, so only a ConseguiuEnviarLote that is a direct child of the
            // LoteInfo root counts.
            XmlNode nodeConseguiuEnviarLote = docLote.SelectSingleNode("/LoteInfo/ConseguiuEnviarLote");
            if (nodeConseguiuEnviarLote == null)
            {
                // Padroniza contorle atualizado em versões anteriores
                eCabec.AppendChild(docLote.CreateElement("ConseguiuEnviarLote"));
                // The finally saves the file with the new empty element, so the next call finds
                // it, reads "" as not equal to "1", and sends the lote.
                return 1;
            }

            // Any text other than exactly "1", including an empty element, means the lote still
            // has to be sent; when it is "1" nothing is sent and the method goes straight to
            // return 0.
            if (nodeConseguiuEnviarLote.InnerText != "1")
            {
                // MontarMensagemEnvioLote builds the request from the control file path and
                // EnviarLote posts it; a null or empty reply throws before the flag is set, so the
                // lote stays pending for the next call.
                string sRetorno = EnviarLote((CConexaoNFSeBase*)c, MontarMensagemEnvioLote(c, sArquivo));
                if (string.IsNullOrEmpty(sRetorno))
                {
                    throw new CNFSAUTOException("O Web Service não retornou uma resposta plausível.",
                                      -2147467259);
                }
                // Set before the reply is parsed, so once any non-empty reply arrives the finally
                // saves the lote as sent, even if the checks below throw or record errors, and a
                // later call will not resend it.
                nodeConseguiuEnviarLote.InnerText = "1"; //Flaga que conseguiu enviar Lote        

                XmlDocument docRetorno = new XmlDocument();
                // Stays true when LoadXml throws, so a reply that is not well-formed XML is stored
                // whole as a single error instead of aborting the method.
                bool bException = true;
                try
                {
                    docRetorno.LoadXml(sRetorno);
                    bException = false;
                }
                catch (Exception)
                {

                }

                if (!bException)
                {
                    // The parsed reply needs a root whose Name is exactly "retorno"; a prefixed
                    // root such as "x:retorno" fails this test.
                    if (docRetorno.DocumentElement.Name != "retorno")
                    {
                        throw new CNFSAUTOException("O Web Service não retornou uma resposta plausível.",
                                          -2147467259);
                    }

                    // Every codigo under every mensagem is handled in document order, so a reply
                    // with several codes can add both NFS-e fields and error entries, and a reply
                    // with no codigo adds nothing.
                    XmlNodeList nodesMensagem = docRetorno.SelectNodes("/retorno/mensagem/codigo");
                    foreach (XmlNode nodeMensagem in nodesMensagem)
                    {
                        // Only an exact string match counts as success; any other text, even one
                        // differing only in spacing, is recorded as an error.
                        if (nodeMensagem.InnerText == "00001 - Sucesso")
                        {
                            // Every field is required here. ObterElementoObrigatorio throws when any of them is missing
                            // from the reply.
                            XmlNode nodeNumNFSe = ObterElementoObrigatorio((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/numero_nfse"));
                            XmlNode nodeSerieNFSe = ObterElementoObrigatorio((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/serie_nfse"));
                            XmlNode nodeDataNFSe = ObterElementoObrigatorio((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/data_nfse"));
                            XmlNode nodeHoraNFSe = ObterElementoObrigatorio((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/hora_nfse"));
                            XmlNode nodeLinkNFSe = ObterElementoObrigatorio((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/link_nfse"));
                            XmlNode nodeCodigoVerificadorNFSe = ObterElementoObrigatorio((CConexaoNFSeBase*)c, docRetorno.SelectSingleNode("/retorno/cod_verificador_autenticidade"));

                            // Each call appends a new child to LoteInfo, so if the success code
                            // appears twice in one reply the six elements are added twice.
                            AdicionarElemento(c, eCabec, docLote, "NumeroNFSe", nodeNumNFSe.InnerText);
                            AdicionarElemento(c, eCabec, docLote, "SerieNFSe", nodeSerieNFSe.InnerText);
                            AdicionarElemento(c, eCabec, docLote, "DataNFSe", nodeDataNFSe.InnerText);
                            AdicionarElemento(c, eCabec, docLote, "HoraNFSe", nodeHoraNFSe.InnerText);
                            AdicionarElemento(c, eCabec, docLote, "LinkNFSe", nodeLinkNFSe.InnerText);
                            AdicionarElemento(c, eCabec, docLote, "CodigoVerificadorNFSe", nodeCodigoVerificadorNFSe.InnerText);
                        }
                        else
                        {
                            AdicionarErroEnvioLote(c, docLote, nodeMensagem.InnerText);
                        }
                    }
                }
                else
                {
                    AdicionarErroEnvioLote(c, docLote, sRetorno);
                }
            }

            return 0;
        }
        finally
        {
            // Runs on every exit after the guard, including the return of 1 above and any
            // exception, and writes docLote with its new flag, NFS-e fields or errors back over
            // the same path; it is skipped only if the file no longer exists.
            if (System.IO.File.Exists(sArquivo))
            {
                GravarXml(docLote, sArquivo);
            }
        }
    }

    /// <summary>
    /// Appends a child named sElementTag, holding sElementValue as a text node, after any existing
    /// children of node, so characters such as &lt; and &amp; are escaped when saved. It never
    /// checks for an existing element of the same name and always returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AdicionarElemento(CConexaoIPMBase* c, XmlNode node, XmlDocument doc, string sElementTag,
               string sElementValue)
    {
        // Cria os elementos do Xml para Protocolo da Operacao 
        XmlElement elementHash = doc.CreateElement(sElementTag);
        XmlNode elementHashValue = doc.CreateTextNode(sElementValue);

        elementHash.AppendChild(elementHashValue);

        node.AppendChild(elementHash);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AdicionarErroEnvioLote(CConexaoIPMBase* c, XmlDocument docLote, string sElementValue)
    {

        // The ErroEnvioLote container under the LoteInfo root is created on first use; after that
        // each call only adds an Erro entry.
        XmlNode eErrosEnvioLote = docLote.SelectSingleNode("/LoteInfo/ErroEnvioLote");
        if (null == eErrosEnvioLote)
        {
            // Padroniza contorle atualizado em versões anteriores
            XmlElement eErros = docLote.CreateElement("ErroEnvioLote");
            // Throws through ObterElementoObrigatorio when the document root is not LoteInfo, so
            // errors can only be recorded in a control-file document.
            ObterElementoObrigatorio((CConexaoNFSeBase*)c, docLote.SelectSingleNode("/LoteInfo")).AppendChild(eErros);
            eErrosEnvioLote = docLote.SelectSingleNode("/LoteInfo/ErroEnvioLote");
            // False is returned only if the container still cannot be found after it was appended.
            if (null == eErrosEnvioLote)
                return false;
        }

        // Cria os elementos do Xml para Protocolo da Operacao 
        XmlElement eMsgErro = docLote.CreateElement("Erro");
        eMsgErro.AppendChild(docLote.CreateTextNode(sElementValue));
        eErrosEnvioLote.AppendChild(eMsgErro);
        return true;
    }

    /// <summary>
    /// Fixed values for the Itajai connection; Juiz de Fora, Macae, Natal, Niteroi, Ponta Grossa,
    /// Porto Alegre and Rio das Ostras each supply their own overloads of these getters below.
    /// </summary>
    internal static unsafe string ObterPrefixoArquivo(CConexaoItajai* c)
    {
        return "nfseItajai_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoItajai* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoItajai* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoItajai* c)
    {
        return "http://www.publica.inf.br";
    }

    internal static unsafe string ObterNamespace(CConexaoItajai* c)
    {
        return "http://www.publica.inf.br";
    }

    /// <summary>
    /// Itajai names the cancellation timestamp element DataHoraCancelamento, while the other
    /// overloads of this getter here return DataHora.
    /// </summary>
    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoItajai* c)
    {
        return "DataHoraCancelamento";
    }
    /// <summary>
    /// Builds the public consultation URL for Itajai from three values in the NFS-e XML: the
    /// provider Cnpj under IdentificacaoPrestador, and Numero and CodigoVerificacao under InfNfse.
    /// </summary>
    internal static unsafe string MontarUrlNFSe(CConexaoItajai* c, XmlDocument docXML)
    {
        // All three values are required, and ObterElementoObrigatorio throws when one is missing.
        XmlNode elemIdPrestador = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "Cnpj", docXML, 0, "IdentificacaoPrestador", true);
        string sCnpj = elemIdPrestador.InnerText;

        XmlNode elemNroNFSE = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "Numero", docXML, 0, "InfNfse", true);
        // Drops the first four characters of Numero, so "00010042" becomes "0042"; a Numero
        // shorter than four characters makes Substring throw.
        string sNrNFSE = elemNroNFSE.InnerText.Substring(4);

        XmlNode elemCodVerificador = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "CodigoVerificacao", docXML, 0, "InfNfse", true);
        string sCodAutentica = elemCodVerificador.InnerText;

        // The three values are inserted exactly as read from the XML, with no URL encoding.
        return string.Format("http://nfse.itajai.sc.gov.br/nfse/jsp/nfs/nfp/externo/consulta.jsp?cnpj_cpf={0}&numero={1}&chave_validacao={2}", sCnpj, sNrNFSE, sCodAutentica);
    }
    internal static unsafe string ObterPrefixoArquivo(CConexaoJuizDeFora* c)
    {
        return "nfseJuizDeFora_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoJuizDeFora* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoJuizDeFora* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoJuizDeFora* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoJuizDeFora* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoJuizDeFora* c)
    {
        return "DataHora";
    }
    internal static unsafe string ObterPrefixoArquivo(CConexaoMacae* c)
    {
        return "nfseMacae_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoMacae* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoMacae* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoMacae* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoMacae* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoMacae* c)
    {
        return "DataHora";
    }

    /// <summary>
    /// Sets Id to "Lote_" followed by the lote number, so "15" gives "Lote_15"; a null element is
    /// ignored.
    /// </summary>
    internal static unsafe void DefinirIdLote(CConexaoMacae* c, XmlElement eLote, string sNumLote)
    {
        if (null != eLote)
        {
            eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
        }
    }
    internal static unsafe string ObterPrefixoArquivo(CConexaoNatal* c)
    {
        return "nfseNatal_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoNatal* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoNatal* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoNatal* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoNatal* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }

    /// <summary>
    /// The Natal overrides for the header and the lote Id have empty bodies, so no Id attribute is
    /// set on a Natal lote through this overload.
    /// </summary>
    internal static unsafe void PreencherCabecalho(CConexaoNatal* c, XmlElement eCabec)
    {
    }

    internal static unsafe void DefinirIdLote(CConexaoNatal* c, XmlElement eLote, string sNumLote)
    {
    }

    internal static unsafe string ObterNamespaceAssinatura(CConexaoNatal* c)
    {
        return "";
    }

    /// <summary>
    /// Releases the record stored inline at byte offset 5444 of the structure and returns 0
    /// whatever the release does.
    /// </summary>
    internal static unsafe int LiberarRegistroMestre(CConexaoNFSeBase* c)
    {
        RELEASE_REG_NFE_MESTRE_NFSNFEPS((tagREG_NFE_MESTRE_NFSNFEPS*)((byte*)c + 5444));
        return 0;
    }
    /// <summary>
    /// Returns node unchanged when it is present. The message always names the control file's root
    /// element, whichever lookup produced the null, including the reply fields read in
    /// ProcessarArquivoControle.
    /// </summary>
    internal static unsafe XmlNode ObterElementoObrigatorio(CConexaoNFSeBase* c, XmlNode node)
    {
        if (null == node)
        {
            throw new CNFSAUTOException("Não foi possível encontrar o elemento raiz do arquivo de controle",
                -2147467259);
        }
        return node;
    }

    internal static unsafe XmlNode ObterElementoObrigatorio(CConexaoNFSeBase* c, string str, XmlDocument doc, int index, string strParent, [MarshalAs(UnmanagedType.U1)] bool bExceptIfNoExists)
    {
        XmlNode node = ObterElemento(str, doc, index, strParent);
        // Throws only when asked to. Otherwise a missing element comes back as null, the same as
        // ObterElemento.
        if (null == node && bExceptIfNoExists)
        {
            // The message reports str, index and the root name, so doc must have a root element
            // here, because DocumentElement.Name is read.
            throw new CNFSAUTOException(string.Format("Não foi possível encontrar o elemento \"{0}\" na posição \"{1}\" no documento de elemento raiz \"{2}\".", str, index, doc.DocumentElement.Name),
                -2147467259);
        }

        return node;
    }
    /// <summary>
    /// The first argument is not used; the result can be null, which callers such as
    /// MontarMensagemConsultaNFSePorRps test for.
    /// </summary>
    internal static unsafe XmlNode ObterElemento(CConexaoNFSeBase* c, string str, XmlDocument doc, int index, string strParent)
    {
        return ObterElemento(str, doc, index, strParent);
    }

    /// <summary>
    /// Reads the element count kept at byte offset 8, the same field that Serializar writes and
    /// restores.
    /// </summary>
    internal static unsafe int ObterTamanho(CArrayChar* c)
    {
        return *(int*)((byte*)c + 8);
    }

    /// <summary>
    /// The buffer address is stored as a 32-bit int at byte offset 4 and cast back to a pointer.
    /// </summary>
    internal static unsafe sbyte* ObterDados(CArrayChar* c)
    {
        return (sbyte*)(*(int*)((byte*)c + 4));
    }

    internal static unsafe void Serializar(CArrayChar* c, CArchive* ar)
    {
        // Bit 0 of the int at byte offset 24 of the archive selects the direction: clear means
        // storing and set means loading; SerializarElementos makes the same test.
        bool bGravando = ((*(int*)((byte*)ar + 24) & 1) == 0);
        if (bGravando)
        {
            // The count is written first so that the loading side can size the buffer before the
            // bytes arrive.
            EscreverContagem(ar, (uint)(*(int*)((byte*)c + 8)));
        }
        else
        {
            // When reading, the stored count comes first and DefinirTamanho resizes the buffer to it, so SerializarElementos
            // then has room for exactly that many bytes.
            uint nTamanho = LerContagem(ar);
            DefinirTamanho(c, (int)nTamanho, -1);
        }
        // The pointer and count are read from the structure again at this point, so when loading
        // they reflect the buffer that DefinirTamanho has just sized.
        SerializarElementos(ar, (sbyte*)(*(int*)((byte*)c + 4)), *(int*)((byte*)c + 8));
    }

    internal static unsafe void SerializarElementos(CArchive* ar, sbyte* pElements, int nCount)
    {
        // A null buffer is accepted only with a count of zero; otherwise
        // AfxThrowInvalidArgException is raised before any transfer.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }


        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            // Writes in chunks of at most 2147483647 bytes per Escrever call, with the count taken
            // as unsigned: 5 bytes go out in one call, and a count of zero writes nothing.
            uint nRestante = (uint)nCount;
            sbyte* pAtual = pElements;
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
                    Escrever(ar, (void*)pAtual, nBloco);
                    nRestante = nRestante - nBloco;
                    pAtual = pAtual + nBloco;
                }
                while (nRestante > 0u);
            }
            return;
        }
        uint nFaltante = (uint)nCount;
        sbyte* pDestino = pElements;
        // As an unsigned comparison this is true only for a count of zero, which reads nothing.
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
            // A short read means the archive ran out of data; AfxThrowArchiveException is raised
            // instead of leaving the buffer partly filled.
            if (Ler(ar, (void*)pDestino, nLido) != nLido)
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
    /// Regenerates the state in three passes covering 227, 396 and 1 words, 624 in total. Each step
    /// takes the top bit of one word and the low 31 bits of the next, shifts that right by one,
    /// XORs in the fixed constant when the combined value is odd, and XORs the result with a word
    /// farther along, writing into a region 2496 bytes lower. The final step pairs the word at
    /// offset 4992 with the one at offset 4, and the int at offset 0 is then reset to 0.
    /// </summary>
    internal static unsafe void RegenerarMetadeInferior(std.tr1.mersenne_twister* c)
    {
        byte* pEstado = (byte*)c + 2500;
        uint nContador = 227u;
        do
        {
            byte* pProximo = pEstado + 4;
            // Example: with 0x80000000 at pEstado and 0x00000003 next to it, the XOR, mask and XOR
            // yield 0x80000003, which is odd, so after the shift to 0x40000001 the constant is
            // XORed in.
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

    /// <summary>
    /// Applies the same recurrence unrolled six times: 104 outer passes of 6 words cover 624 words,
    /// reading the pair 1588 and 1584 bytes below each position and writing 908 bytes above it.
    /// Unlike RegenerarMetadeInferior, it leaves the int at offset 0 untouched.
    /// </summary>
    internal static unsafe void RegenerarMetadeSuperior(std.tr1.mersenne_twister* c)
    {
        byte* pEstado = (byte*)c + 1592;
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


    internal static unsafe void LiberarTexto(std.basic_string* c)
    {
        // A capacity of 16 or more at offset 20 means the characters live in a separate block
        // whose pointer is at offset 0, and only that case is freed. Afterwards the text is an
        // empty inline string with capacity 15, length 0 and a leading zero byte, so a second call
        // frees nothing.
        bool bAlocado = (16u <= (uint)(*(int*)((byte*)c + 20)));
        if (bAlocado)
        {
            delete((void*)(*(int*)c));
        }
        *(int*)((byte*)c + 20) = 15;
        *(int*)((byte*)c + 16) = 0;
        *(sbyte*)c = 0;
    }

    /// <summary>
    /// True when _Ptr points into the current characters, from the start (heap or inline, chosen by
    /// the same capacity test as LiberarTexto) up to but not including start plus the length at
    /// offset 16. With a length of 5, start+4 is inside and start+5 is not; a null pointer is never
    /// inside.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ContemPonteiro(std.basic_string* c, sbyte* _Ptr)
    {
        sbyte* pInicio = (16u <= (uint)(*(int*)((byte*)c + 20))) ? (sbyte*)(*(int*)c) : (sbyte*)c;
        return null != _Ptr && _Ptr >= pInicio && pInicio + *(int*)((byte*)c + 16) > _Ptr;
    }

    internal static unsafe string ObterPrefixoArquivo(CConexaoNiteroi* c)
    {
        return "nfseNiteroi_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoNiteroi* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoNiteroi* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoNiteroi* c)
    {
        return "http://www.abrasf.org.br/nfse";
    }

    internal static unsafe string ObterNamespace(CConexaoNiteroi* c)
    {
        return "http://www.abrasf.org.br/nfse";
    }

    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoNiteroi* c)
    {
        return "DataHora";
    }

    internal static unsafe void DefinirIdLote(CConexaoNiteroi* c, XmlElement eLote, string sNumLote)
    {
        if (null != eLote)
            eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
    }

    /// <summary>
    /// Returns the Novo Hamburgo SOAP proxy. The operation methods below cast their Service
    /// argument back to this type, so they need the object made here and throw InvalidCastException
    /// when given any other proxy.
    /// </summary>
    internal static unsafe SoapHttpClientProtocol CriarServico(CConexaoNovoHamburgo* c)
    {
        return new selrovia.NovoHamburgo_Pro.Servicos();
    }

    internal static unsafe string EnviarLote(CConexaoNovoHamburgo* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.NovoHamburgo_Pro.Servicos)Service).RecepcionarLoteRps(sMensagemEnvio);
    }

    internal static unsafe string ConsultarLote(CConexaoNovoHamburgo* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.NovoHamburgo_Pro.Servicos)Service).ConsultarLoteRps(sMensagemEnvio);
    }

    internal static unsafe string ConsultarNFSePorRps(CConexaoNovoHamburgo* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.NovoHamburgo_Pro.Servicos)Service).ConsultaNFSePorRPS(sMensagemEnvio);
    }

    internal static unsafe string CancelarNFSe(CConexaoNovoHamburgo* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.NovoHamburgo_Pro.Servicos)Service).CancelarNfse(sMensagemEnvio);
    }

    internal static unsafe string ConsultarUrlVisualizacaoNFSe(CConexaoNovoHamburgo* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.NovoHamburgo_Pro.Servicos)Service).ConsultarUrlVisualizacaoNfse(sMensagemEnvio);
    }
    internal static unsafe string ObterPrefixoArquivo(CConexaoPontaGrossa* c)
    {
        return "nfsePontaGrossa_v";
    }

    /// <summary>
    /// Ponta Grossa is the only connection here whose schema version ("3") differs from its data
    /// version ("2.00").
    /// </summary>
    internal static unsafe string ObterVersaoSchema(CConexaoPontaGrossa* c)
    {
        return "3";
    }

    internal static unsafe string ObterVersaoDados(CConexaoPontaGrossa* c)
    {
        return "2.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoPontaGrossa* c)
    {
        return "http://iss.pontagrossa.pr.gov.br/Arquivos/nfse.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoPontaGrossa* c)
    {
        return "http://iss.pontagrossa.pr.gov.br/Arquivos/nfse.xsd";
    }

    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoPontaGrossa* c)
    {
        return "DataHora";
    }
    internal static unsafe string ObterPrefixoArquivo(CConexaoPortoAlegre* c)
    {
        return "nfsePortoAlegre_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoPortoAlegre* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoPortoAlegre* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoPortoAlegre* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string ObterNamespace(CConexaoPortoAlegre* c)
    {
        return "http://www.abrasf.org.br/nfse.xsd";
    }

    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoPortoAlegre* c)
    {
        return "DataHora";
    }

    internal static unsafe string ObterTagDataHoraCancelamento(CConexaoISSNetOnline* c)
    {
        return "DataHora";
    }

    /// <summary>
    /// Writes a lowercase id attribute, unlike the Macae and Niteroi overloads, which write Id; a
    /// null element is ignored.
    /// </summary>
    internal static unsafe void DefinirIdLote(CConexaoISSNetOnline* c, XmlElement eLote, string sNumLote)
    {
        if (null != eLote)
        {
            eLote.SetAttribute("id", String.Format("Lote_{0}", sNumLote));
        }
    }

    internal static unsafe string TratarRetornoEnvioLote(CConexaoISSNetOnline* c, string sRespostaMsg)
    {
        // Strips the tc: prefix from start and end tags by plain text replacement, so
        // "<tc:Numero>5</tc:Numero>" becomes "<Numero>5</Numero>"; attributes and any xmlns:tc
        // declaration are left as they are.
        return sRespostaMsg.Replace("<tc:", "<").Replace("</tc:", "</");
    }

    internal static unsafe string TratarRetornoConsultaNFSePorRps(CConexaoISSNetOnline* c, string sRespostaMsg)
    {
        // Uses the same text-based prefix stripping as TratarRetornoEnvioLote.
        return sRespostaMsg.Replace("<tc:", "<").Replace("</tc:", "</");
    }
    internal static unsafe string TratarRetornoPorOperacao(CConexaoISSNetOnline* c, string sMensagemXml, int iEnum)
    {
        // Operation codes 1 and 2 get the tc: prefix stripped and return the edited text. Code 6
        // must parse as XML and returns only the UrlVisualizacao text from
        // ConsultarUrlVisualizacaoNfseResposta, throwing if it is missing. Any other code returns
        // the reply unchanged.
        switch (iEnum)
        {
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

                    return ObterElementoObrigatorio((CConexaoNFSeBase*)c, "UrlVisualizacao", doc, 0, "ConsultarUrlVisualizacaoNfseResposta", true).InnerText;
                }
        }
        return sMensagemXml;
    }

    /// <summary>
    /// Praia Grande repeats the Novo Hamburgo dispatch with its own proxy type, so each operation
    /// below needs the object returned by this CriarServico.
    /// </summary>
    internal static unsafe SoapHttpClientProtocol CriarServico(CConexaoPraiaGrande* c)
    {
        return new selrovia.PraiaGrande_Pro.Servicos();
    }

    internal static unsafe string EnviarLote(CConexaoPraiaGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.PraiaGrande_Pro.Servicos)Service).RecepcionarLoteRps(sMensagemEnvio);
    }

    internal static unsafe string ConsultarLote(CConexaoPraiaGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.PraiaGrande_Pro.Servicos)Service).ConsultarLoteRps(sMensagemEnvio);
    }

    internal static unsafe string ConsultarNFSePorRps(CConexaoPraiaGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.PraiaGrande_Pro.Servicos)Service).ConsultaNFSePorRPS(sMensagemEnvio);
    }

    internal static unsafe string CancelarNFSe(CConexaoPraiaGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.PraiaGrande_Pro.Servicos)Service).CancelarNfse(sMensagemEnvio);

    }

    internal static unsafe string ConsultarUrlVisualizacaoNFSe(CConexaoPraiaGrande* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
    {
        return ((selrovia.PraiaGrande_Pro.Servicos)Service).ConsultarUrlVisualizacaoNfse(sMensagemEnvio);
    }

    internal static unsafe string ObterCaminhoRetornoConsulta(CConexaoProdam* c)
    {
        return "/RetornoConsulta/NFe";
    }


    /// <summary>
    /// Turns an RPS lote file into a control file and then deletes the RPS file; every path that
    /// does not throw returns 0.
    /// </summary>
    internal static unsafe int CriarArquivoControle(CConexaoProdam* c, string sArquivo)
    {

        //Grafa arquivo de Controle
        string newFile;
        XmlDocument docLote;
        XmlTextWriter xmlWriter;

        XmlNode xmlLoteElement;

        // Throws before anything else if the RPS file is missing or cannot be opened exclusively.
        System.IO.File.Open(sArquivo, System.IO.FileMode.Open).Close();

        // Renomeia RPS de lote como arquivo de controle
        newFile = sArquivo.Replace("RPS", "CONTROL");

        // Every "RPS" in the full path is replaced, directories included, so "lotes\RPS_12.xml"
        // becomes "lotes\CONTROL_12.xml". If that control file already exists, the RPS file is
        // deleted and the existing control file is kept untouched.
        if (System.IO.File.Exists(newFile))
        {
            System.IO.File.Delete(sArquivo);
            return 0;
        }

        docLote = new XmlDocument();
        try
        {
            // The RPS file is parsed before the control file is created, so a malformed RPS file
            // throws with its own error code and leaves no partial control file behind.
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

        // LoteInfo receives five empty status flags. An empty ConseguiuEnviarLote has InnerText
        // "", which ProcessarArquivoControle treats as not yet sent.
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

        // The writer is closed before the reload so that XmlDocument.Load can open the file it has
        // just written.
        xmlWriter.Flush();
        xmlWriter.Close();

        //Move nó de lote para Xml de controle
        XmlDocument docControle = new XmlDocument();
        docControle.Load(newFile);

        // Reloads the skeleton and appends a deep import of the whole RPS root as the last child
        // of LoteInfo, after the flags.
        xmlLoteElement = ObterElemento("LoteInfo", docControle, 0, string.Empty);
        if (null != xmlLoteElement)
        {
            xmlLoteElement.AppendChild(docControle.ImportNode(docLote.DocumentElement, true));
        }
        docControle.Save(newFile);

        //Apagar Arquivo RPS    
        System.IO.File.Delete(sArquivo);

        return 0;
    }

    internal static unsafe string MontarMensagemConsultaNFSePorRps(CConexaoProdam* c, string sArquivoControle)
    {
        // Reads from the control file the four values the query needs. The CNPJ,
        // InscricaoPrestador and NumeroRPS are required; SerieRPS is optional and becomes "" when
        // absent. The four-string overload then builds the message.
        XmlDocument xmlDocLote = new XmlDocument();

        xmlDocLote.Load(sArquivoControle);

        String sCNPJEmitente;
        XmlNode nodeSerie;

        // ChildNodes[0] takes the text of the first child of CPFCNPJRemetente, whatever that child
        // is named.
        sCNPJEmitente = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "CPFCNPJRemetente", xmlDocLote, 0, "Cabecalho", true).ChildNodes[0].InnerText;
        String sInscricaoMunicip = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "InscricaoPrestador", xmlDocLote, 0, "ChaveRPS", true).InnerText;


        nodeSerie = ObterElemento((CConexaoNFSeBase*)c, "SerieRPS", xmlDocLote, 0, "ChaveRPS");
        String sNumSerieRPS;
        if (null != nodeSerie)
        {
            sNumSerieRPS = nodeSerie.InnerText;
        }
        else
        {
            sNumSerieRPS = "";
        }

        String sNumRPS = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "NumeroRPS", xmlDocLote, 0, "ChaveRPS", true).InnerText;

        return MontarMensagemConsultaNFSePorRps(c,
            sCNPJEmitente,
            sInscricaoMunicip,
            sNumSerieRPS,
            sNumRPS);

    }

    // Trata tag retorno do prodam para erros
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CarregarListaErros(CConexaoProdam* c, string sTag, XmlElement elemListaErros, XmlDocument docResposta, XmlDocument docLote)
    {
        // Scans only the direct children of the response root. Each child whose LocalName equals
        // sTag becomes one Erro in elemListaErros, holding CopiarElemento copies of its Codigo and
        // Descricao children. Those inner names are compared by Name, so prefixed forms are not
        // copied, and an Erro is appended even when none of its children match. The method always
        // returns false.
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
                                elemErro.AppendChild(CopiarElemento(childNodeErro, docLote));
                            }
                        }
                        elemListaErros.AppendChild(elemErro);
                    }
                }
            }
        }

        return false;
    }

    internal static string AssinarTexto(string sTexto, X509Certificate2 cer)
    {
        // Signs the ASCII bytes of sTexto with a SHA-1 hash and an RSA PKCS#1 v1.5 signature made
        // with the certificate's private key, and returns the signature in Base64. Non-ASCII
        // characters become '?' before hashing, and the cast throws InvalidCastException when the
        // key is not an RSACryptoServiceProvider.
        RSAPKCS1SignatureFormatter rsaFormatter = new RSAPKCS1SignatureFormatter(((RSACryptoServiceProvider)cer.PrivateKey));
        byte[] hash = new SHA1CryptoServiceProvider().ComputeHash(Encoding.ASCII.GetBytes(sTexto));
        rsaFormatter.SetHashAlgorithm("SHA1");
        return Convert.ToBase64String(rsaFormatter.CreateSignature(hash));
    }


    internal static unsafe string ObterCnpjPrestador(CConexaoProdam* c, string sMensagemXML)
    {
        string id = null;

        // Finds the CNPJ by text search. 24 is the length of the searched tag pair, so the 14
        // characters right after <CNPJ> are returned. Null is returned when the tags are absent or
        // written differently, for example with whitespace between them or a CPF tag. Substring
        // throws when fewer than 14 characters follow.
        int iPosInicio = sMensagemXML.IndexOf("<CPFCNPJRemetente><CNPJ>");
        if (-1 < iPosInicio)
        {
            id = sMensagemXML.Substring(iPosInicio + 24, 14);
        }

        return id;
    }

    internal static unsafe string ObterPrefixoArquivo(CConexaoRioDasOstras* c)
    {
        return "nfseRioDasOstras_v";
    }

    internal static unsafe string ObterVersaoSchema(CConexaoRioDasOstras* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterVersaoDados(CConexaoRioDasOstras* c)
    {
        return "1.00";
    }

    internal static unsafe string ObterLocalizacaoSchema(CConexaoRioDasOstras* c)
    {
        return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
    }
}
