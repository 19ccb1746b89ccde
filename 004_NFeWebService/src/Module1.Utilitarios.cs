/*
 * Static helpers for a native-style module, grouped as follows: fixed-offset readers and
 * constructors over raw structures, factories that allocate and construct service objects, XML
 * lookup, XML signing and signature removal, SOAP client configuration, SMTP field copying, and
 * module start-up and shutdown glue. The string overloads of AssinarTag and RemoverAssinaturas
 * parse their input, delegate to the XmlDocument overloads, and serialize the result unindented.
 * IniciarIntervalo must run before AguardandoIntervalo, because both share InicioIntervalo, and
 * AguardandoIntervalo also compares against IntervaloEspera. The TRACE symbol defined here keeps
 * the Trace.WriteLine call in AssinarTag compiled in.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

internal partial class Module1
{
    /// <summary>
    /// Orders two CWKDma values by the int in their first four bytes; the sign gives the order, so
    /// keys 7 and 3 give 4 and equal keys give 0.
    /// </summary>
    internal unsafe static int Comparar(CWKDma* c, CWKDma* Dma)
    {
        return *((int*)c) - *((int*)Dma);
    }

    /// <summary>
    /// Valid only when the first uint lies in the inclusive range 2 to 0xFFEB7; 0 and 1 are
    /// rejected, as is anything above the upper bound.
    /// </summary>
    internal unsafe static bool EhValido(REG_WKDMA* c)
    {
        bool e;
        uint p = *((uint*)c);
        if (p >= 2 && p <= 0xFFEB7)
        {
            e = true;
        }
        else
        {
            e = false;
        }
        return e;
    }

    /// <summary>
    /// Filled means the first uint is nonzero; a zeroed record counts as empty.
    /// </summary>
    internal unsafe static bool EhPreenchido(REG_WKDMA* c)
    {
        bool e;
        if (*((uint*)c) == 0)
        {
            e = false;
        }
        else
        {
            e = true;
        }
        return e;
    }

    /// <summary>
    /// Writes the ushort into the first two bytes and returns the same pointer so the call can be
    /// chained.
    /// </summary>
    internal unsafe static CWKMaUSHORT* ConstruirCWKMaUSHORT(CWKMaUSHORT* c, ushort iMa)
    {
        *((ushort*)c) = iMa;
        return c;
    }

    internal unsafe static CWKMa* ConstruirCWKMa(CWKMa* c)
    {
        *((short*)c) = 0;
        return c;
    }

    /// <summary>
    /// Compares the first uint of each record as unsigned, so the record with the smaller key comes
    /// first.
    /// </summary>
    internal unsafe static bool EhAnterior(REG_WKDMA* c, REG_WKDMA* regDma)
    {
        return *((uint*)c) < *((uint*)regDma);
    }

    /// <summary>
    /// Zeroes only the first int; any other bytes of the structure are left as they were.
    /// </summary>
    internal unsafe static CWKDma* ConstruirCWKDma(CWKDma* c)
    {
        *((int*)c) = 0;
        return c;
    }

    /// <summary>
    /// The target file is imprimir.dat inside the directory whose null-terminated ANSI text starts
    /// at byte 1200 of the directory record; ExisteSolicitacaoImpressao checks the same path.
    /// File.Delete does not throw when only the file is missing.
    /// </summary>
    internal unsafe static void ApagarSolicitacaoImpressao(CNFeWKBase* c, tagREG_NFE_DIRETORIOS_NFSNFEPS* RegDiretoriosNFe)
    {
        string e = "imprimir.dat";
        System.IO.File.Delete(System.IO.Path.Combine(new string((sbyte*)((byte*)RegDiretoriosNFe + 1200)), e));
    }

    /// <summary>
    /// File.Exists returns false instead of throwing on a bad path or access error, so any failure
    /// reads as no pending request.
    /// </summary>
    internal unsafe static bool ExisteSolicitacaoImpressao(CNFeWKBase* c, tagREG_NFE_DIRETORIOS_NFSNFEPS* RegDiretoriosNFe)
    {
        string e = "imprimir.dat";
        return System.IO.File.Exists(System.IO.Path.Combine(new string((sbyte*)((byte*)RegDiretoriosNFe + 1200)), e));
    }

    /// <summary>
    /// The interval of 5000 is delivered through the pointer, and the return value is 0 in every
    /// case.
    /// </summary>
    internal unsafe static int ObterIntervalo(CImpressaoNFeServico* c, int* iIntervalo)
    {
        *iIntervalo = 5000;
        return 0;
    }

    /// <summary>
    /// Returns false in every case; eqh below behaves the same way.
    /// </summary>
    internal unsafe static bool eqg(CImpressaoNFeServico* c)
    {
        return false;
    }

    internal unsafe static bool eqh(CImpressaoNFeServico* c)
    {
        return false;
    }

    internal unsafe static uint ObterCodigoServico(CImpressaoNFeServico* c)
    {
        return 0xE;
    }

    /// <summary>
    /// Appends every int of src to the end of c and returns c's old count, which is the index of
    /// the first appended element. For example, c with 3 items and src with 2 grows to 5, src's
    /// items land in slots 3 and 4, and 3 is returned.
    /// </summary>
    internal unsafe static int Acrescentar(CArrayInt* c, CArrayInt* src)
    {
        // Appending an array to itself is rejected. src's count and data pointer are read only
        // after DefinirTamanho has resized c, so with c == src they would already show the grown
        // size.
        if (c == src)
        {
            AfxThrowInvalidArgException();
        }
        int* e, p;
        int s, t;
        // The int at offset 8 is the element count and the pointer at offset 4 is the data buffer;
        // both layouts are used for c and src.
        int x = *((int*)((nint)c + 8));
        t = x;
        DefinirTamanho(c, x + *((int*)((nint)src + 8)), -1);
        s = *((int*)((nint)src + 8));
        p = *((int**)((nint)src + 4));
        e = *((int**)((nint)c + 4)) + t;
        // An empty src copies nothing and skips the null-buffer check; a nonempty src with either
        // buffer null throws.
        if (s != 0)
        {
            if (e == null || p == null)
            {
                AfxThrowInvalidArgException();
            }
            // Copies one int per pass, advancing both pointers by four bytes until the source
            // count reaches zero.
            do
            {
                s = s - 1;
                *e = *p;
                e = (int*)((nint)e + 4);
                p = (int*)((nint)p + 4);
            } while (s != 0);
        }
        return t;
    }

    internal unsafe static void DestruirCNFLNFeApp(CNFLNFeApp* c) { DestruirCWinApp((CWinApp*)c); }

    /// <summary>
    /// After base initialization, captures the process-wide ServicePointManager and WebRequest
    /// settings as they stand into RENLELIO.CVariaveisPublicasOriginais. This runs before this
    /// module changes any of them. The method returns 1 unconditionally.
    /// </summary>
    internal unsafe static int InicializarInstancia(CNFLNFeApp* c)
    {
        InicializarInstancia((CWinApp*)c);
        RENLELIO.CVariaveisPublicasOriginais.RemoteCertificateValidationCallback = System.Net.ServicePointManager.ServerCertificateValidationCallback;
        RENLELIO.CVariaveisPublicasOriginais.Expect100Continue = System.Net.ServicePointManager.Expect100Continue;
        RENLELIO.CVariaveisPublicasOriginais.MaxServicePointIdleTime = System.Net.ServicePointManager.MaxServicePointIdleTime;
        RENLELIO.CVariaveisPublicasOriginais.MaxServicePoints = System.Net.ServicePointManager.MaxServicePoints;
        RENLELIO.CVariaveisPublicasOriginais.DefaultWebProxy = System.Net.WebRequest.DefaultWebProxy;
        return 1;
    }

    /// <summary>
    /// 0x1388 is 5000, the same value ObterIntervalo writes.
    /// </summary>
    internal unsafe static uint ObterIntervaloPingRecuperacao(CWinApp* c)
    {
        return 0x1388;
    }

    internal unsafe static void* ObterParametroRecuperacao(CWinApp* c)
    {
        return null;
    }

    internal unsafe static uint ObterFlagsReinicio(CWinApp* c)
    {
        return 0;
    }

    internal unsafe static int RestaurarArquivosSalvosAoReiniciar(CWinApp* c)
    {
        // Each of these accessors tests one bit of the flag word at offset 172 and returns that
        // bit's value or 0; for example a word of 0x24 gives 0x20 here and 4 from SuportaSalvamentoAutomaticoAoReiniciar.
        return ((*((uint*)((nint)c + 172)) & 0x20) != 0) ? 0x20 : 0;
    }

    internal unsafe static int ReabrirArquivosAnterioresAoReiniciar(CWinApp* c)
    {
        return ((*((uint*)((nint)c + 172)) & 0x10) != 0) ? 0x10 : 0;
    }

    internal unsafe static int SuportaSalvamentoAutomaticoPorIntervalo(CWinApp* c)
    {
        return ((*((uint*)((nint)c + 172)) & 8) != 0) ? 8 : 0;
    }

    internal unsafe static int SuportaSalvamentoAutomaticoAoReiniciar(CWinApp* c)
    {
        return ((*((uint*)((nint)c + 172)) & 4) != 0) ? 4 : 0;
    }

    internal unsafe static int SuportaRecuperacaoAplicacao(CWinApp* c)
    {
        return ((*((uint*)((nint)c + 172)) & 2) != 0) ? 2 : 0;
    }

    internal unsafe static int SuportaGerenciadorReinicio(CWinApp* c)
    {
        return ((*((uint*)((nint)c + 172)) & 1) != 0) ? 1 : 0;
    }

    internal unsafe static CAutoRun* NFLNFE_MONITORRVINFE_WKDISTRIBUICAO_new()
    {
        // When the constructor throws, the finally block releases the raw allocation through LiberarAlocacao;
        // an allocation that returns null yields null without calling a constructor.
        CDistribuicaoNFeServico* servico = (CDistribuicaoNFeServico*)@new(0x3008U);
        bool done = false;
        CDistribuicaoNFeServico* res;
        try
        {
            if (servico != null)
            {
                res = ConstruirCDistribuicaoNFeServico(servico);
                done = true;
            }
            else
            {
                res = null;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&LiberarAlocacao), servico);
            }
        }
        return (CAutoRun*)res;
    }

    /// <summary>
    /// Same allocate-then-construct pattern as the distribution factory above, differing only in
    /// the type and the allocation size.
    /// </summary>
    internal unsafe static CAutoRun* NFLNFE_MONITORRVINFE_WKIMPRESSAO_new()
    {
        CImpressaoNFeServico* servico = (CImpressaoNFeServico*)@new(0x255CU);
        bool done = false;
        CImpressaoNFeServico* res;
        try
        {
            if (servico != null)
            {
                res = ConstruirCImpressaoNFeServico(servico);
                done = true;
            }
            else
            {
                res = null;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&LiberarAlocacao), servico);
            }
        }
        return (CAutoRun*)res;
    }

    internal unsafe static CAutoRun* NFLNFE_MONITORRVINFE_WKEMISSAO_new()
    {
        CEmissaoNFeServico* servico = (CEmissaoNFeServico*)@new(0x3080U);
        bool done = false;
        CEmissaoNFeServico* res;
        try
        {
            if (servico != null)
            {
                res = ConstruirCEmissaoNFeServico(servico);
                done = true;
            }
            else
            {
                res = null;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&LiberarAlocacao), servico);
            }
        }
        return (CAutoRun*)res;
    }

    internal unsafe static CAutoRun* NFLNFE_MONITORRVINFE_WKARMAZENAMENTO_new()
    {
        CWKPortalArmazenamento* servico = (CWKPortalArmazenamento*)@new(0x3008U);
        bool done = false;
        CWKPortalArmazenamento* res;
        try
        {
            if (servico != null)
            {
                res = ConstruirCWKPortalArmazenamento(servico);
                done = true;
            }
            else
            {
                res = null;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&LiberarAlocacao), servico);
            }
        }
        return (CAutoRun*)res;
    }

    /// <summary>
    /// Follows the factory pattern above but returns void*. If the constructor throws, the finally
    /// block frees the allocation with delete instead of LiberarAlocacao.
    /// </summary>
    internal unsafe static void* NFLNFE_CONEXAOGNRE_INIT()
    {
        CConexaoGNRE* conexao = (CConexaoGNRE*)@new(0x18U);
        bool done = false;
        CConexaoGNRE* res;
        try
        {
            if (conexao != null)
            {
                res = ConstruirCConexaoGNRE(conexao);
                done = true;
            }
            else
            {
                res = null;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(conexao);
            }
        }
        return res;
    }

    /// <summary>
    /// Walks the string to its terminator to find its length. An empty string returns false without
    /// touching the file system.
    /// </summary>
    internal unsafe static bool ExisteDiretorio(sbyte* cDiretorio)
    {
        sbyte* fim = cDiretorio;
        if (*cDiretorio != 0)
        {
            do
            {
                fim = fim + 1;
            } while ((*fim) != 0);
        }
        if (((nint)fim - (nint)cDiretorio) == 0)
        {
            return false;
        }
        bool res;
        // Directory.Exists returns false rather than throwing when the path is invalid or
        // inaccessible.
        if (!System.IO.Directory.Exists(new string(cDiretorio)))
        {
            res = false;
        }
        else
        {
            res = true;
        }
        return res;
    }

    /// <summary>
    /// cOut must hold at least one byte, because its first byte is cleared before anything else, so
    /// a null sIn yields an empty string. With _TRUNCATE, strncpy_s copies at most nSize - 1
    /// characters and always terminates, so long text is cut short instead of failing.
    /// </summary>
    internal unsafe static sbyte* CopiarTexto(string sIn, sbyte* cOut, uint nSize)
    {
        *cOut = 0;
        if (sIn != null)
        {
            // The string is converted to the system ANSI code page in unmanaged memory, which is
            // freed right after the copy.
            IntPtr hGlobal = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(sIn);
            sbyte* pstr = (sbyte*)hGlobal.ToPointer();
            strncpy_s(cOut, nSize, pstr, _TRUNCATE);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(hGlobal);
        }
        return cOut;
    }

    /// <summary>
    /// Multibyte variant: the source is converted to ANSI in the same way, but _mbsncpy_s receives
    /// nSize - 1 as a character count instead of _TRUNCATE.
    /// </summary>
    internal unsafe static byte* CopiarTexto(string sIn, byte* cOut, uint nSize)
    {
        *cOut = 0;
        if (sIn != null)
        {
            IntPtr hGlobal = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(sIn);
            byte* pstr = (byte*)hGlobal.ToPointer();
            _mbsncpy_s(cOut, nSize, pstr, nSize - 1);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(hGlobal);
        }
        return cOut;
    }

    /// <summary>
    /// Encodes the text as UTF-8 without a byte-order mark, because GetBytes never emits a
    /// preamble. The stream wraps that fixed buffer and cannot grow.
    /// </summary>
    internal static System.IO.MemoryStream CriarStreamXml(string strXml)
    {
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(new System.Text.UTF8Encoding().GetBytes(strXml));
        memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
        return memoryStream;
    }

    /// <summary>
    /// Writes two uppercase hex digits per byte, so {0x0A, 0xFF} becomes "0AFF" and an empty array
    /// gives "". The capacity of twice the length is exactly the output size.
    /// </summary>
    internal static string ConverterBytesParaHex(byte[] ba)
    {
        int i;
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(ba.Length << 1, int.MaxValue);
        i = 0;
        if (i < ba.Length)
        {
            do
            {
                stringBuilder.AppendFormat("{0:X2}", ba[i]);
                i = i + 1;
            } while (i < ba.Length);
        }
        return stringBuilder.ToString();
    }

    internal static bool AguardandoIntervalo()
    {
        // Returns false and restarts the timer once more than IntervaloEspera ms have passed since
        // InicioIntervalo. The subtraction is done in int, so it still works after TickCount wraps.
        if (Environment.TickCount - InicioIntervalo > IntervaloEspera)
        {
            InicioIntervalo = Environment.TickCount;
            return false;
        }
        return true;
    }

    /// <summary>
    /// index is a start position in the document-order list of elements named str, not a count of
    /// matches. With no parentNodeName, the element at index is returned directly. Otherwise the
    /// scan moves forward from index and returns the first element whose parent has that name, or
    /// null when none remains.
    /// </summary>
    internal static System.Xml.XmlNode ObterElemento(string str, System.Xml.XmlDocument doc, int index, string parentNodeName)
    {
        System.Xml.XmlNodeList elementsByTagName = doc.GetElementsByTagName(str);
        if (elementsByTagName != null && index < elementsByTagName.Count)
        {
            System.Xml.XmlNode xmlNode;
            do
            {
                xmlNode = elementsByTagName.Item(index);
                index = index + 1;
                if (string.IsNullOrEmpty(parentNodeName))
                {
                    return xmlNode;
                }
                // The parent match uses ordinal, case-sensitive comparison on the qualified name,
                // so a prefixed parent such as p:x only matches "p:x".
                if (xmlNode.ParentNode.Name == parentNodeName)
                {
                    return xmlNode;
                }
                if (index >= elementsByTagName.Count)
                {
                    return null;
                }
            } while (index < elementsByTagName.Count);
        }
        return null;
    }

    /// <summary>
    /// Takes the first element named sNodeCollectionName anywhere in the document and looks only at
    /// its direct children. It returns the first child named sNodeName that has an attribute whose
    /// name and text both equal the given strings exactly, or null.
    /// </summary>
    internal static System.Xml.XmlNode ObterElementoPorAtributo(string sNodeCollectionName, string sNodeName, string sAttributeName, string sAttributeValue, System.Xml.XmlDocument doc)
    {
        System.Xml.XmlNode colecao = ObterElemento(sNodeCollectionName, doc, 0, string.Empty);
        int i, j;
        if (colecao != null)
        {
            j = 0;
            if (j < colecao.ChildNodes.Count)
            {
                System.Xml.XmlNode xmlNode;
                do
                {
                    xmlNode = colecao.ChildNodes[j];
                    if (xmlNode.Name == sNodeName)
                    {
                        i = 0;
                        if (i < xmlNode.Attributes.Count)
                        {
                            do
                            {
                                System.Xml.XmlAttribute xmlAttribute = xmlNode.Attributes[i];
                                if (xmlAttribute.Name == sAttributeName && xmlAttribute.InnerText == sAttributeValue)
                                {
                                    return xmlNode;
                                }
                                i = i + 1;
                            } while (i < xmlNode.Attributes.Count);
                        }
                    }
                    j = j + 1;
                } while (j < colecao.ChildNodes.Count);
            }
        }

        return null;
    }

    /// <summary>
    /// Creates a new, unattached element in doc with the same name and the node's flattened text.
    /// Attributes and child element structure are not carried over.
    /// </summary>
    internal static System.Xml.XmlNode CopiarElemento(System.Xml.XmlNode node, System.Xml.XmlDocument doc)
    {
        System.Xml.XmlElement xmlElement = doc.CreateElement(node.Name);
        xmlElement.InnerText = node.InnerText;
        return xmlElement;
    }

    /// <summary>
    /// XmlTextWriter with Encoding.UTF8 creates or overwrites the file and writes a byte-order
    /// mark. The node is returned unchanged so the call can be chained.
    /// </summary>
    internal static System.Xml.XmlNode GravarXml(System.Xml.XmlNode node, string Arquivo)
    {
        System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(Arquivo, System.Text.Encoding.UTF8);
        xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
        node.WriteTo(xmlTextWriter);
        xmlTextWriter.Flush();
        xmlTextWriter.Close();
        return node;
    }

    /// <summary>
    /// Matches the RemoteCertificateValidationCallback signature and accepts a server certificate
    /// only when there are no policy errors at all.
    /// </summary>
    internal static bool ValidarCertificadoServidor(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
    }

    /// <summary>
    /// Parses a fresh document on every call. Chave is an XPath 1.0 expression, which has no
    /// default namespace, so namespaced elements must be written with prefixoNamespace, as in
    /// //p:elemento for prefix p. The result is null when nothing matches.
    /// </summary>
    internal static System.Xml.XmlNode SelecionarNo(string xmlNFe, string prefixoNamespace, string Namespace, string Chave)
    {
        System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
        xmlDocument.LoadXml(xmlNFe);
        System.Xml.XmlNamespaceManager xmlNamespaceManager = new System.Xml.XmlNamespaceManager(xmlDocument.NameTable);
        xmlNamespaceManager.AddNamespace(prefixoNamespace, Namespace);
        return xmlDocument.SelectSingleNode(Chave, xmlNamespaceManager);
    }

    /// <summary>
    /// Same query as above on an already loaded document, evaluated from the document root.
    /// </summary>
    internal static System.Xml.XmlNode SelecionarNo(System.Xml.XmlDocument xml, string prefixoNamespace, string Namespace, string Chave)
    {
        System.Xml.XmlNamespaceManager xmlNamespaceManager = new System.Xml.XmlNamespaceManager(xml.NameTable);
        xmlNamespaceManager.AddNamespace(prefixoNamespace, Namespace);
        return xml.SelectSingleNode(Chave, xmlNamespaceManager);
    }

    /// <summary>
    /// xmlDoc only supplies the name table for the namespace manager. The XPath is evaluated
    /// relative to xmlElement, so a path without a leading slash starts at that element.
    /// </summary>
    internal static System.Xml.XmlNode SelecionarNo(System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, string prefixoNamespace, string Namespace, string Chave)
    {
        System.Xml.XmlNamespaceManager xmlNamespaceManager = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
        xmlNamespaceManager.AddNamespace(prefixoNamespace, Namespace);
        return xmlElement.SelectSingleNode(Chave, xmlNamespaceManager);
    }

    /// <summary>
    /// Like the overload above but returns every match; no match gives an empty list rather than
    /// null.
    /// </summary>
    internal static System.Xml.XmlNodeList SelecionarNos(System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, string prefixoNamespace, string Namespace, string Chave)
    {
        System.Xml.XmlNamespaceManager xmlNamespaceManager = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
        xmlNamespaceManager.AddNamespace(prefixoNamespace, Namespace);
        return xmlElement.SelectNodes(Chave, xmlNamespaceManager);
    }

    internal static void IniciarIntervalo()
    {
        InicioIntervalo = Environment.TickCount;
    }

    /// <summary>
    /// DestruirObjetoGlobal is queued through _atexit_m, so it runs during module exit and not at
    /// this call.
    /// </summary>
    internal unsafe static void RegistrarDestruicaoObjetoGlobal()
    {
        _atexit_m((delegate*<void>)(&DestruirObjetoGlobal));
    }

    /// <summary>
    /// Starts a separate tick count in InicioContagemTempo; it does not affect the
    /// AguardandoIntervalo timer.
    /// </summary>
    internal static void IniciarContagemTempo()
    {
        InicioContagemTempo = Environment.TickCount;
    }

    /// <summary>
    /// Produces an enveloped signature over the whole document. The empty reference URI covers the
    /// root, the enveloped transform excludes the signature itself from the digest, and the
    /// Signature element is appended as the root's last child.
    /// </summary>
    internal static string AssinarMensagem(string mensagemXML, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado)
    {
        System.Security.Cryptography.Xml.SignedXml signedXml;
        System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
        System.Security.Cryptography.Xml.Reference reference;
        System.Security.Cryptography.Xml.KeyInfo keyInfo = new System.Security.Cryptography.Xml.KeyInfo();
        xmlDocument.LoadXml(mensagemXML);
        System.Xml.XmlElement xmlElement;
        // The certificate's private key must be an RSACryptoServiceProvider, or this cast throws.
        System.Security.Cryptography.RSACryptoServiceProvider rSACryptoServiceProvider = (System.Security.Cryptography.RSACryptoServiceProvider)certificado.PrivateKey;
        keyInfo.AddClause(new System.Security.Cryptography.Xml.KeyInfoX509Data(certificado));
        signedXml = new System.Security.Cryptography.Xml.SignedXml(xmlDocument);
        signedXml.SigningKey = rSACryptoServiceProvider;
        signedXml.KeyInfo = keyInfo;
        reference = new System.Security.Cryptography.Xml.Reference();
        reference.Uri = string.Empty;
        reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());
        reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigC14NTransform());
        signedXml.AddReference(reference);
        signedXml.ComputeSignature();
        xmlElement = signedXml.GetXml();
        xmlDocument.DocumentElement.AppendChild(xmlDocument.ImportNode(xmlElement, deep: true));
        return xmlDocument.InnerXml;
    }

    /// <summary>
    /// Passing tag as tagId means the Id attribute is read from the signed element itself.
    /// </summary>
    internal static string AssinarTag(string conteudoXML, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, string tag, bool bSemTagId)
    {
        return AssinarTag(conteudoXML, certificado, tag, tag, bSemTagId);
    }

    /// <summary>
    /// The output is serialized with no indentation, because added whitespace inside a signed
    /// element would change its canonical form.
    /// </summary>
    internal static string AssinarTag(string conteudoXML, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, string tag, string tagId, bool bSemTagId)
    {
        System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
        System.Xml.XmlTextWriter xmlTextWriter;
        System.IO.StringWriter stringWriter;
        // The text is parsed as it is, so accented characters are signed unchanged.
        xmlDocument.LoadXml(conteudoXML);
        AssinarTag(xmlDocument, certificado, tag, tagId, bSemTagId);
        stringWriter = new System.IO.StringWriter();
        xmlTextWriter = new System.Xml.XmlTextWriter(stringWriter);
        xmlTextWriter.Formatting = System.Xml.Formatting.None;
        xmlDocument.WriteTo(xmlTextWriter);
        return stringWriter.ToString();
    }

    /// <summary>
    /// Signs every element named tag, in document order. Each element gets its own SignedXml
    /// context and a Signature built from SignedInfo, SignatureValue and KeyInfo, in that order, in
    /// the XML-DSig namespace.
    /// </summary>
    internal static void AssinarTag(System.Xml.XmlDocument doc, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, string tag, string tagId, bool bSemTagId)
    {
        System.Xml.XmlElement elementoId;
        System.Security.Cryptography.Xml.SignedXml signedXml;
        System.Xml.XmlElement signature;
        System.Security.Cryptography.Xml.Reference reference;
        string id;
        System.Xml.XmlElement xmlElement;
        // The enumerator is driven by hand and disposed in finally, which is what a foreach would
        // do.
        System.Collections.IEnumerator enumerator = doc.GetElementsByTagName(tag).GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                xmlElement = (System.Xml.XmlElement)enumerator.Current;
                System.Xml.XmlElement signatureValue;
                System.Security.Cryptography.Xml.KeyInfo keyInfo;
                System.Xml.XmlNodeList xmlNodeList;
                string inString;
                // By default the Id is taken from the element being signed; a different tagId
                // redirects this to the first element with that name inside it.
                elementoId = xmlElement;
                signedXml = new System.Security.Cryptography.Xml.SignedXml(xmlElement)
                {
                    SigningKey = certificado.PrivateKey
                };
                // With bSemTagId the reference URI is empty, so the whole context is referenced
                // instead of an element addressed by Id.
                if (!bSemTagId)
                {
                    if (tagId != tag)
                    {
                        xmlNodeList = xmlElement.GetElementsByTagName(tagId);
                        if (xmlNodeList.Count > 0)
                        {
                            elementoId = (System.Xml.XmlElement)xmlNodeList[0];
                        }
                    }
                    // The Id attribute spellings are tried in the order id, Id, ID, iD, and the
                    // first one present wins. For example, an element with Id="X1" gives the
                    // reference "#X1".
                    if (elementoId.HasAttribute("id"))
                    {
                        id = elementoId.Attributes.GetNamedItem("id").Value;
                    }
                    else if (elementoId.HasAttribute("Id"))
                    {
                        id = elementoId.Attributes.GetNamedItem("Id").Value;
                    }
                    else if (elementoId.HasAttribute("ID"))
                    {
                        id = elementoId.Attributes.GetNamedItem("ID").Value;
                    }
                    else
                    {
                        if (!elementoId.HasAttribute("iD"))
                        {
                            // If none of the four spellings is present, signing stops with this
                            // exception, and elements already signed earlier in the loop keep
                            // their signatures.
                            throw new CNFSAUTOException("Tag " + tag + " não tem atributo Id", -2147483638);
                        }
                        id = elementoId.Attributes.GetNamedItem("iD").Value;
                    }
                    reference = new System.Security.Cryptography.Xml.Reference("#" + id);
                }
                else
                {
                    reference = new System.Security.Cryptography.Xml.Reference
                    {
                        Uri = ""
                    };
                }
                reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigC14NTransform());
                signedXml.AddReference(reference);
                keyInfo = new System.Security.Cryptography.Xml.KeyInfo();
                keyInfo.AddClause(new System.Security.Cryptography.Xml.KeyInfoX509Data(certificado));
                signedXml.KeyInfo = keyInfo;
                signedXml.ComputeSignature();
                // The Signature element is assembled in doc by importing the SignedInfo and
                // KeyInfo XML from SignedXml, with the base64 signature value placed between them.
                signature = doc.CreateElement("Signature", "http://www.w3.org/2000/09/xmldsig#");
                System.Xml.XmlElement xml = signedXml.SignedInfo.GetXml();
                System.Xml.XmlElement xml2 = signedXml.KeyInfo.GetXml();
                signatureValue = doc.CreateElement("SignatureValue", signature.NamespaceURI);
                inString = Convert.ToBase64String(signedXml.Signature.SignatureValue);
                System.Xml.XmlText xmlText = doc.CreateTextNode(inString);
                signatureValue.AppendChild(xmlText);
                signature.AppendChild(doc.ImportNode(xml, deep: true));
                signature.AppendChild(signatureValue);
                signature.AppendChild(doc.ImportNode(xml2, deep: true));
                // The signature goes under the parent of elementoId. When tagId equals tag, that
                // makes it a following sibling of the signed element; when tagId names an inner
                // element, it lands inside the signed element.
                elementoId.ParentNode.AppendChild(signature);
                // The value printed as DigestValue is the text content of SignedInfo.
                System.Diagnostics.Trace.WriteLine(string.Format("Assinando Elemento: {0}\nDigestValue: {1}\nXML: {2}\n", xmlElement.LocalName, xml.InnerText, xmlElement.OuterXml));
            }
        }
        finally
        {
            IDisposable disposable = enumerator as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    /// <summary>
    /// Parses the text, strips signatures through the XmlDocument overload and serializes the
    /// result unindented.
    /// </summary>
    internal static string RemoverAssinaturas(string conteudoXML)
    {
        System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
        System.Xml.XmlTextWriter xmlTextWriter;
        System.IO.StringWriter stringWriter;
        // Parsed as it is, as on the signing path; accented characters are kept.
        xmlDocument.LoadXml(conteudoXML);
        RemoverAssinaturas(xmlDocument);
        stringWriter = new System.IO.StringWriter();
        xmlTextWriter = new System.Xml.XmlTextWriter(stringWriter);
        xmlTextWriter.Formatting = System.Xml.Formatting.None;
        xmlDocument.WriteTo(xmlTextWriter);
        return stringWriter.ToString();
    }

    internal static void RemoverAssinaturas(System.Xml.XmlDocument doc)
    {
        // GetElementsByTagName returns a live list that matches on the qualified name, so only
        // elements literally named Signature are found; a prefixed ds:Signature is not.
        System.Xml.XmlNodeList assinaturas = doc.GetElementsByTagName("Signature");
        if (assinaturas.Count > 0)
        {
            do
            {
                // Because the list is live, removing item 0 shrinks it. For example, two
                // signatures give counts 2, then 1, then 0, and the loop ends.
                _ = assinaturas[0].ParentNode.RemoveChild(assinaturas[0]);
            } while (assinaturas.Count > 0);
        }
    }

    /// <summary>
    /// Fills a SOAP client from the master record: the client certificate, a timeout, and, only
    /// when a proxy address is present, proxy and credential settings.
    /// </summary>
    internal unsafe static void ConfigurarServico(System.Web.Services.Protocols.SoapHttpClientProtocol soapHttpProtocol, System.Security.Cryptography.X509Certificates.X509Certificate2 cer, tagREG_NFE_MESTRE_NFSNFEPS* regMestre)
    {
        try
        {
            string dominio, proxy, senha;
            // User, password, proxy and domain are read as null-terminated ANSI strings at offsets
            // 25, 55, 85 and 347 of the record.
            string usuario = new string((sbyte*)((byte*)regMestre + 25));
            senha = new string((sbyte*)((byte*)regMestre + 55));
            proxy = new string((sbyte*)((byte*)regMestre + 85));
            dominio = new string((sbyte*)((byte*)regMestre + 347));
            soapHttpProtocol.ClientCertificates.Add(cer);
            // The int at offset 0 is in seconds and Timeout takes milliseconds, so 30 becomes
            // 30000.
            soapHttpProtocol.Timeout = *((int*)regMestre) * 1000;
            // With an empty proxy string, no credentials or proxy are set and the client keeps its
            // defaults.
            if (!string.IsNullOrEmpty(proxy))
            {
                soapHttpProtocol.PreAuthenticate = true;
                soapHttpProtocol.Credentials = new System.Net.NetworkCredential(usuario, senha, dominio);
                // The proxy port is the int at offset 12; the same credentials serve both the
                // service and the proxy.
                soapHttpProtocol.Proxy = new System.Net.WebProxy(proxy, *((int*)((byte*)regMestre + 12)));
                soapHttpProtocol.Proxy.Credentials = new System.Net.NetworkCredential(usuario, senha, dominio);
            }
        }
        catch (Exception ex)
        {
            // Callers receive a plain Exception carrying the original message and the original's
            // InnerException, not the caught exception itself.
            throw new Exception(ex.Message, ex.InnerException);
        }
    }

    /// <summary>
    /// Clears the four strings at offsets 0, 4, 8 and 12, the ushort at 16 and the flag byte at 18,
    /// then refills them from the branch record. It returns false only when both of the first two
    /// strings are empty.
    /// </summary>
    internal unsafe static bool CarregarDadosSmtp(CWKSmtpDados* c, tagREG_NFE_MESTRENFE_FILIAL_NFSNFEPS* RegFilial)
    {
        Esvaziar((ATL.CSimpleString*)c);
        Esvaziar((ATL.CSimpleString*)((byte*)c + 4));
        int preenchido;
        CWKSmtpDados* campo3;
        campo3 = (CWKSmtpDados*)((byte*)c + 8);
        Esvaziar((ATL.CSimpleString*)campo3);
        CWKSmtpDados* campo4 = (CWKSmtpDados*)((byte*)c + 12);
        Esvaziar((ATL.CSimpleString*)campo4);
        *((short*)((byte*)c + 16)) = 0;
        *((sbyte*)((byte*)c + 18)) = 0;
        Atribuir((ATL.CString*)c, (sbyte*)((byte*)RegFilial + 4092));
        Atribuir((ATL.CString*)((byte*)c + 4), (sbyte*)((byte*)RegFilial + 4392));
        Atribuir((ATL.CString*)campo3, (sbyte*)((byte*)RegFilial + 4692));
        Atribuir((ATL.CString*)campo4, (sbyte*)((byte*)RegFilial + 4992));
        *((ushort*)((byte*)c + 16)) = *((ushort*)((byte*)RegFilial + 5292));
        // The flag is set only when the source byte is exactly 1; any other value clears it.
        int flag = (((*((sbyte*)((byte*)RegFilial + 5294))) == 1) ? 1 : 0);
        *((sbyte*)((byte*)c + 18)) = (sbyte)flag;
        if (EstaVazio((ATL.CSimpleString*)((byte*)c + 4)) && EstaVazio((ATL.CSimpleString*)c))
        {
            preenchido = 1;
        }
        else
        {
            preenchido = 0;
        }
        // Returns true when either of the first two fields is judged empty by EstaVazio, false only when
        // both pass.
        return preenchido == 0;
    }

    /// <summary>
    /// Same copy as the branch overload, reading from the master record's offsets instead, with the
    /// ushort taken from offset 690.
    /// </summary>
    internal unsafe static bool CarregarDadosSmtp(CWKSmtpDados* c, tagREG_NFE_MESTRE_NFSNFEPS* RegNFe)
    {
        Esvaziar((ATL.CSimpleString*)c);
        Esvaziar((ATL.CSimpleString*)((byte*)c + 4));
        int preenchido;
        CWKSmtpDados* campo3;
        campo3 = (CWKSmtpDados*)((byte*)c + 8);
        Esvaziar((ATL.CSimpleString*)campo3);
        CWKSmtpDados* campo4 = (CWKSmtpDados*)((byte*)c + 12);
        Esvaziar((ATL.CSimpleString*)campo4);
        *((short*)((byte*)c + 16)) = 0;
        *((sbyte*)((byte*)c + 18)) = 0;
        Atribuir((ATL.CString*)c, (sbyte*)((byte*)RegNFe + 1900));
        Atribuir((ATL.CString*)((byte*)c + 4), (sbyte*)((byte*)RegNFe + 2200));
        Atribuir((ATL.CString*)campo3, (sbyte*)((byte*)RegNFe + 2500));
        Atribuir((ATL.CString*)campo4, (sbyte*)((byte*)RegNFe + 2800));
        *((ushort*)((byte*)c + 16)) = *((ushort*)((byte*)RegNFe + 690));
        int flag = (((*((sbyte*)((byte*)RegNFe + 3100))) == 1) ? 1 : 0);
        *((sbyte*)((byte*)c + 18)) = (sbyte)flag;
        // Both the offset 4 string and the offset 0 string must be empty for the result to be
        // false.
        if (EstaVazio((ATL.CSimpleString*)((byte*)c + 4)) && EstaVazio((ATL.CSimpleString*)c))
        {
            preenchido = 1;
        }
        else
        {
            preenchido = 0;
        }
        return preenchido == 0;
    }

    internal unsafe static PostDllMain* ConstruirPostDllMain(PostDllMain* c)
    {
        *((int*)c) = 0;
        *((int*)c) = AfxIsModuleDll();
        HINSTANCE__* hInstance = AfxGetInstanceHandleHelper();
        *((HINSTANCE__**)((byte*)c + 4)) = hInstance;
        // DLL attach runs only when the module is a DLL, and DestruirPostDllMain detaches under the same condition
        // with the saved instance handle.
        if (*((int*)c) != 0)
        {
            InternalDllMain(hInstance, 1, 0);
        }
        return c;
    }

    /// <summary>
    /// Detaches only when construction recorded that the module is a DLL, and uses the instance
    /// handle saved at offset 4.
    /// </summary>
    internal unsafe static void DestruirPostDllMain(PostDllMain* c)
    {
        if (*((int*)c) != 0)
        {
            InternalDllMain(*((HINSTANCE__**)((byte*)c + 4)), 0, 0);
        }
    }

    /// <summary>
    /// Makes the attach call (reason 1) on construction but registers no matching detach.
    /// </summary>
    internal unsafe static PostRawDllMain* ConstruirPostRawDllMain(PostRawDllMain* c)
    {
        RawDllMain(0, 1, 0);
        return c;
    }

    /// <summary>
    /// Pairs the attach call with an at-exit registration of EncerrarRawDllMain, which makes the
    /// reason 0 call during shutdown.
    /// </summary>
    internal unsafe static void IniciarRawDllMain()
    {
        RawDllMain(0, 1, 0);
        _atexit_m((delegate*<void>)(&EncerrarRawDllMain));
    }

    internal unsafe static void EncerrarRawDllMain()
    {
        RawDllMain(0, 0, 0);
    }

    /// <summary>
    /// Returns true when __native_dllmain_reason holds 0xFFFFFFFF, or when __native_vcclrit_reason
    /// holds anything other than 0xFFFFFFFF. Otherwise it returns false only when the DllMain
    /// reason is 0 or 1, so a reason of 2 gives true.
    /// </summary>
    internal static bool IsSafeForManagedCode()
    {
        int emDllMain;
        if (__native_dllmain_reason == 0xFFFFFFFF)
        {
            emDllMain = 0;
        }
        else
        {
            emDllMain = 1;
        }
        if (emDllMain == 0)
        {
            return true;
        }
        int emVcclrit;
        if (__native_vcclrit_reason == 0xFFFFFFFF)
        {
            emVcclrit = 0;
        }
        else
        {
            emVcclrit = 1;
        }
        if (emVcclrit != 0)
        {
            return true;
        }
        int seguro;
        if (((__native_dllmain_reason == 1) ? 1 : 0) == 0 && ((__native_dllmain_reason == 0) ? 1 : 0) == 0)
        {
            seguro = 1;
        }
        else
        {
            seguro = 0;
        }
        return seguro != 0;
    }

    /// <summary>
    /// Always throws; the first exception is passed as innerException and the later one as
    /// nestedException.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(System.Exception innerException, System.Exception nestedException)
    {
        throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new b.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException)
    {
        throw new b.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        ModuleSupport.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Copies the fields of the native GUID layout one by one: a uint at 0, ushorts at 4 and 6, and
    /// the eight bytes from 8 to 15. The managed Guid therefore holds the same value whatever the
    /// host byte order.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal unsafe static Guid FromGUID(_GUID* guid)
    {
        Guid result = new Guid(*((uint*)guid), *((ushort*)((byte*)guid + 4)), *((ushort*)((byte*)guid + 6)), *((byte*)guid + 8), *((byte*)guid + 9), *((byte*)guid + 10), *((byte*)guid + 11), *((byte*)guid + 12), *((byte*)guid + 13), *((byte*)guid + 14), *((byte*)guid + 15));
        return result;
    }

    /// <summary>
    /// Ignores cookie and returns 0 in every case.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal unsafe static int DoNothing(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// Initialization is needed if a per-process part exists and is not yet initialized. It is also
    /// needed if a native part exists, is not initialized and the native startup state is still
    /// uninitialized.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static bool DefaultDomainNeedsInitialization()
    {
        int precisa;
        if ((DefaultDomainHasPerProcess() && !InitializedPerProcess) || (DefaultDomainHasNative() && !InitializedNative && __native_startup_state == __enative_startup_state.__uninitialized))
        {
            precisa = 1;
        }
        else
        {
            precisa = 0;
        }
        return precisa != 0;
    }

    internal static bool DefaultDomainNeedsUninitialization()
    {
        return NeedsUninitialization;
    }

    /// <summary>
    /// Resets the shared ContadorGlobal to zero.
    /// </summary>
    internal static void ZerarContadorGlobal()
    {
        ContadorGlobal = 0;
    }
}
