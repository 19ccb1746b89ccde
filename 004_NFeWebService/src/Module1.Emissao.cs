/*
 * Helpers for the NF-e emission and distribution services and for the native containers they use.
 * The emission service watches a request folder whose path sits inside its own structure.
 * ListarArquivosNovos collects the RVINFe*.xml files that are no longer locked.
 * MoverArquivosParaControle tags each one with a Base64 copy of its idLote and moves it into a
 * control folder, and GravarLogErro moves rejected files into a log folder with a matching .log
 * text. Two groups of helpers serve the service: one looks up per-file control records in a linked
 * list, and the other reads or writes counted element arrays through an archive in size-capped
 * chunks. CriarEvento must run before AguardarEvento, which reuses the change handle it stores.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Threading;
using System.ServiceModel;
using System.Windows.Forms;

partial class Module1
{
    /// <summary>
    /// Returns true only for the six type codes listed below. Any other code, such as 1 or 10,
    /// gives false.
    /// </summary>
    internal static bool EhNFSaida(UInt16 iTipoNF)
    {
        switch (iTipoNF)
        {
            case 2:
            case 3:
            case 5:
            case 6:
            case 8:
            case 16:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true only for the eight codes listed. No code is accepted by both this and
    /// EhNFSaida, and codes such as 10 or 12 are rejected by both.
    /// </summary>
    internal static bool EhNFEntrada(UInt16 iTipoNF)
    {
        switch (iTipoNF)
        {
            case 1:
            case 4:
            case 7:
            case 9:
            case 11:
            case 13:
            case 14:
            case 15:
                return true;
        }
        return false;
    }

    internal unsafe static int DeleteFile(sbyte * lpFileName)
    {
        return DeleteFileA(lpFileName);
    }

    /// <summary>
    /// Stores the five caller-supplied pointers and zeroes the result, error and status fields,
    /// then returns the same pointer so the call can be chained.
    /// </summary>
    internal unsafe static CNFeDistribuirBasicoDados *ConstruirCNFeDistribuirBasicoDados(CNFeDistribuirBasicoDados * c, CNFeParametrosNFSDWS * ParampINFe, CONFIGURACOES_COMERCIAIS_NFSNFEPS * ParampIComercial, CONFIG_CORP_FRANQ_RETAG_TELEMKT_NFSNFEPS * ParampICFRT, DADOS_PLANORETAG_NFSNFEPS * ParampIPlano, tagREG_BASE_RET_NFSNFEPS * ParamRegRetorno)
    {
        (*c).m_pINFe = ParampINFe;
        (*c).m_pIComercial = ParampIComercial;
        (*c).m_pICFRT = ParampICFRT;
        (*c).m_pIPlano = ParampIPlano;
        (*c).m_pRegRetorno = ParamRegRetorno;
        (*c).m_iRetCode = 0;
        (*c).m_iErrorCode = 0;
        (*c).m_pCNFe = null;
        (*c).m_pCNFe = null;
        (*c).m_iSituacaoECHANFE = 0;
        (*c).m_iUltimaERROR_FILE_NF_NUMBER = 0;
        (*c).m_iExisteNotaFiscal = 0;
        return c;
    }

    /// <summary>
    /// Builds the path from the string at a fixed offset in the directories record plus
    /// "distribuir.dat". File.Delete does not throw when that file is absent.
    /// </summary>
    internal unsafe static void ApagarSolicitacaoDistribuicao(CNFeWKBase * c, tagREG_NFE_DIRETORIOS_NFSNFEPS * RegDiretoriosNFe)
    {
        string nome_arquivo_ecf, dir;

        nome_arquivo_ecf = "distribuir.dat";
        dir = new string((sbyte *)RegDiretoriosNFe + 1200);
        System.IO.File.Delete(System.IO.Path.Combine(dir, nome_arquivo_ecf));
    }

    /// <summary>
    /// Uses the same folder and file name as ApagarSolicitacaoDistribuicao, so a pending request is
    /// simply the presence of that file.
    /// </summary>
    internal unsafe static bool ExisteSolicitacaoDistribuicao(CNFeWKBase * c, tagREG_NFE_DIRETORIOS_NFSNFEPS * RegDiretoriosNFe)
    {
        string nome_arquivo_ecf, dir;

        nome_arquivo_ecf = "distribuir.dat";
        dir = new string((sbyte *)RegDiretoriosNFe + 1200);
        return System.IO.File.Exists(System.IO.Path.Combine(dir, nome_arquivo_ecf));
    }

    /// <summary>
    /// Always reports 5000 through the out pointer and returns 0 as success. The emission overload
    /// reports 1000.
    /// </summary>
    internal unsafe static int ObterIntervalo(CDistribuicaoNFeServico * c, int * iIntervalo)
    {
        *iIntervalo = 5000;
        return 0;
    }

    /// <summary>
    /// The distribution service always reports that it does not use a change event, unlike the
    /// emission service.
    /// </summary>
    internal unsafe static bool UsaEvento(CDistribuicaoNFeServico * c)
    {
        return false;
    }

    internal unsafe static bool ekg(CDistribuicaoNFeServico * c)
    {
        return false;
    }

    /// <summary>
    /// Fixed service code 13 for distribution. Emission uses 12.
    /// </summary>
    internal unsafe static uint ObterCodigoServico(CDistribuicaoNFeServico * c)
    {
        return 13;
    }

    internal unsafe static int ObterIntervalo(CEmissaoNFeServico * c, int * iIntervalo)
    {
        *iIntervalo = 1000;
        return 0;
    }

    internal unsafe static bool UsaEvento(CEmissaoNFeServico * c)
    {
        return true;
    }

    /// <summary>
    /// Opens a folder change notification on the path stored at offset 1600 of the service
    /// structure. The second argument, 0, watches only that folder and not its subfolders. If a
    /// stop was requested it returns success without creating a handle.
    /// </summary>
    internal unsafe static int CriarEvento(CEmissaoNFeServico * c)
    {
        IntPtr hEventChange;
        uint dwLastError;

        if (ParadaSolicitada((CAutoRun *)c))
            return 0;

        // The handle is saved in the structure before it is checked, so AguardarEvento later reads
        // whatever was stored here.
        hEventChange = FindFirstChangeNotificationA((sbyte *)c + 1600, 0, 125);
        (*c).hEventChange = hEventChange;
        if (hEventChange == (IntPtr)(-1))
        {
            dwLastError = GetLastError();
            // Failure is signalled by a handle of -1. The Win32 error is OR-ed with 0x80070000 to
            // form an HRESULT. For example, error 3 becomes 0x80070003.
            return unchecked((int)dwLastError | (int) 0x80070000);
        }
        return 0;
    }

    /// <summary>
    /// Sets bEventoGerado when the watched folder changed within a 300-tick wait, or when 15000
    /// ticks have passed since the stored tick count. The folder is therefore rescanned at least
    /// that often even without changes.
    /// </summary>
    internal unsafe static int AguardarEvento(CEmissaoNFeServico * c, bool * bEventoGerado)
    {
        IntPtr hEventChange;
        uint dwLastError;
        uint dwTickCount;
        uint dwResultWait;
        uint TimeOutWaitForSingleObject;
        uint SegWaitForSingleObject;

        *bEventoGerado = false;
        TimeOutWaitForSingleObject = 300;
        SegWaitForSingleObject = 15000;

        hEventChange = (*c).hEventChange;
        // With a zero handle, only the timeout check below can raise the event flag.
        if (hEventChange != IntPtr.Zero)
        {
            dwResultWait = WaitForSingleObject(hEventChange, TimeOutWaitForSingleObject);
            if (dwResultWait == (uint)WAIT_TIMEOUT)
            {
                // A timeout also re-arms the notification, so that the next wait keeps observing
                // the folder.
                if (FindNextChangeNotification((*c).hEventChange) == false)
                {
                    dwLastError = GetLastError();
                    return unchecked((int)dwLastError | (int) 0x80070000);
                }
            }
            else if (dwResultWait == (uint)WAIT_OBJECT_0)
            {
                // The notification must be re-armed after it fires, or later waits would not see
                // new changes.
                if (FindNextChangeNotification((*c).hEventChange) == false)
                {
                    dwLastError = GetLastError();
                    return unchecked((int)dwLastError | (int) 0x80070000);
                }
                *bEventoGerado = true;
            }
        }

        /*** verifica timeout ***/
        dwTickCount = GetTickCount();
        // GetTickCount wraps around. If the current tick is below the stored one, the stored value
        // is reset to it. For example, stored 4294967000 and current 500 give a difference of 0,
        // which restarts the 15000 window instead of firing early.
        if (dwTickCount < (*c).dwTickCount)
            (*c).dwTickCount = dwTickCount;
        // The stored tick count is not updated here, so once 15000 has elapsed every call reports
        // an event until the count is reset elsewhere.
        if ((dwTickCount - (*c).dwTickCount) >= SegWaitForSingleObject)
            *bEventoGerado = true;
        return 0;
    }

    internal unsafe static bool elc(CEmissaoNFeServico * c)
    {
        return false;
    }

    internal unsafe static uint ObterCodigoServico(CEmissaoNFeServico * c)
    {
        return 12;
    }

    /// <summary>
    /// Returns wrapper objects for the RVINFe*.xml files in the watched folder that can be opened.
    /// A file still busy after 50 checks 100 ms apart (about 5 seconds) is left out of this pass
    /// and found again on a later scan.
    /// </summary>
    internal unsafe static List<CWKRadarRVINFeXMLData> ListarArquivosNovos(CEmissaoNFeServico * c)
    {
        /*** varre a pasta procurando novas solicitações ***/
        DirectoryInfo di;
        FileInfo[] rgFiles;
        FileInfo fi;
        bool bRet;
        int tOut;
        List<CWKRadarRVINFeXMLData> ListaArquivosNovos;
        CWKRadarRVINFeXMLData ctrl;

        ListaArquivosNovos = new List<CWKRadarRVINFeXMLData>();

        di = new DirectoryInfo(new string((sbyte *)c + 1600));
        rgFiles = di.GetFiles("RVINFe*.xml");
        foreach(var item in rgFiles)
        {
            fi = item;
            // After a stop request, the remaining files are skipped, but the loop still runs to
            // the end and returns what it has collected.
            if (ParadaSolicitada ((CAutoRun *)c))
                continue;

            string strfullname = fi.FullName;
            tOut = 0;
            do
            {
                // ArquivoEmUso opens the file with OpenOrCreate, so a file counts as busy whenever
                // that open throws.
                bRet = ArquivoEmUso (c, strfullname);
                if (bRet == true)
                    System.Threading.Thread.Sleep(100);
                tOut++;
            } while (bRet == true && tOut < 50);
            if (bRet == true)
                continue;

            ctrl = new CWKRadarRVINFeXMLData();
            ctrl.m_fi = fi;
            ListaArquivosNovos.Add(ctrl);
        }

        return ListaArquivosNovos;
    }

    /// <summary>
    /// For each listed request, it waits until the file is free, appends a
    /// ControleDuplicidadeEmProcessamento element holding the Base64 of the UTF-8 idLote text,
    /// saves it in place, and moves it into the control folder at offset 1900. Each wrapper is
    /// disposed on every path, so the list must not be reused afterwards.
    /// </summary>
    internal unsafe static void MoverArquivosParaControle(CEmissaoNFeServico * c, List<CWKRadarRVINFeXMLData> ListaArquivosNovos)
    {
        string gpath;
        CWKRadarRVINFeXMLData reg;
        bool bRet;
        String strArquivo;

        if (ListaArquivosNovos != null)
        {
            gpath = new string((sbyte *)c + 1900);
            foreach(var item in ListaArquivosNovos)
            {
                reg = item;
                // On a stop request, the wrapper is disposed and the file is left in the request
                // folder.
                if (ParadaSolicitada ((CAutoRun *)c))
                {
                    if (reg != null)
                        reg.Dispose();
                    continue;
                }

                string strfullname = reg.m_fi.FullName;
                int tOut = 0;
                do
                {
                    bRet = ArquivoEmUso (c, strfullname);
                    if (bRet == true)
                        System.Threading.Thread.Sleep(100);
                    tOut++;
                } while (bRet == true && tOut < 50);
                if (bRet == true)
                {
                    if (reg != null)
                        reg.Dispose();
                    continue;
                }

                /**** Alimenta arquivo de controle *****/
                System.Xml.XmlDocument xmlDoc = null;
                try
                {
                    // PreserveWhitespace keeps the original formatting, so the saved file differs
                    // only by the appended element.
                    var doc = xmlDoc = new System.Xml.XmlDocument();
                    doc.PreserveWhitespace = true;
                    doc.Load (reg.m_fi.FullName);
                    {
                        var withBlock = doc.DocumentElement;
                        // If the root has no idLote child, the indexer yields null and the
                        // following access throws. The catch below then logs the file as an
                        // invalid request.
                        var idLote = withBlock["idLote"].InnerText;
                        var pElem = doc.CreateElement("ControleDuplicidadeEmProcessamento");
                        var utfobj = new UTF8Encoding();
                        // Encoding the lot id, for example "123", as UTF-8 bytes and then Base64
                        // gives "MTIz" as the element text.
                        var pText = doc.CreateTextNode(Convert.ToBase64String(utfobj.GetBytes(idLote)));
                        pElem.AppendChild(pText);
                        doc.DocumentElement.AppendChild(pElem);
                    }
                    doc.Save (reg.m_fi.FullName);
                }
                catch (System.Exception ex)
                {
                    /*** grava arquivo de retorno indicando o erro ***/
                    GravarLogErro (c, reg.m_fi, "Solicitação de NF-e inválida", ex.Message);
                    if (reg != null)
                        reg.Dispose();
                    continue;
                }
                finally
                {
                    var disposable = (object)xmlDoc as IDisposable;
                    if (disposable != null) disposable.Dispose();
                }

                strArquivo = reg.m_fi.Name;
                // Every "RVINFe" in the name is replaced. "RVINFe001.xml" becomes
                // "RVINFe_Ctrl001.xml" in the control folder.
                strArquivo = strArquivo.Replace("RVINFe", "RVINFe_Ctrl");
                strArquivo = System.IO.Path.Combine(gpath, strArquivo);
                // An existing control file with that name means the same request is already in
                // processing. The new file is sent to the error log instead of overwriting it.
                if (System.IO.File.Exists(strArquivo))
                {
                    /*** grava arquivo de retorno indicando o erro ***/
                    GravarLogErro (c, reg.m_fi, "Duplicidade de Solicitação de NF-e", "NF-e já está em processamento.");
                }
                else
                {
                    /*** Move para pasta de controle de chaves ***/
                    System.IO.File.Move(reg.m_fi.FullName, strArquivo);
                }
                if (reg != null)
                {
                    reg.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Sorts a copy of the list with the OrdenaProcessosPorLote comparer and returns the sorted
    /// items in a new list. A null list returns null, and items met after a stop request are
    /// disposed instead of returned.
    /// </summary>
    internal unsafe static List<CWKRadarRVINFeXMLData> OrdenarPorLote(CEmissaoNFeServico * c, List<CWKRadarRVINFeXMLData> ListaArquivosEmProcessamento)
    {
        if (ListaArquivosEmProcessamento == null)
            return null;

        List<CWKRadarRVINFeXMLData> ListaAtualizada;
        CWKRadarRVINFeXMLData[] TabelaArquivosEmProcessamento;
        CWKRadarRVINFeXMLData ctrl;

        ListaAtualizada = new List<CWKRadarRVINFeXMLData>();
        TabelaArquivosEmProcessamento = ListaArquivosEmProcessamento.ToArray();
        Array.Sort (TabelaArquivosEmProcessamento, new OrdenaProcessosPorLote());
        foreach(var item in TabelaArquivosEmProcessamento)
        {
            ctrl = item;
            if (ParadaSolicitada ((CAutoRun *)c))
            {
                if (ctrl != null)
                    ctrl.Dispose();
                continue;
            }
            ListaAtualizada.Add(ctrl);
        }

        return ListaAtualizada;
    }

    /// <summary>
    /// Convenience overload that passes null as the fourth argument of the four-argument
    /// FiltrarPorTipoEmissao.
    /// </summary>
    internal unsafe static List<CWKRadarRVINFeXMLData> FiltrarPorTipoEmissao(CEmissaoNFeServico * c, List<CWKRadarRVINFeXMLData> ListaArquivosEmProcessamento, string tpEmis)
    {
        return FiltrarPorTipoEmissao(c, ListaArquivosEmProcessamento, tpEmis, null);
    }

    /// <summary>
    /// Moves the request file into the log folder at offset 2200 and writes a sibling
    /// "&lt;name&gt;.log" holding the short text, a blank line and the detail text. Any exception
    /// is swallowed, so a failure leaves the request where it was without a log.
    /// </summary>
    internal unsafe static void GravarLogErro(CEmissaoNFeServico * c, System.IO.FileInfo fi, string sComentarioPequeno, string sComentario)
    {
        System.IO.StreamWriter sw = null;
        try
        {
            var path = new string((sbyte *)c + 2200);
            var arq_log = path;
            arq_log = System.IO.Path.Combine(arq_log, fi.Name);

            var pathlog = arq_log + ".log";
            string novo_nome;
            // An older file with the same name is kept. "X.xml" is renamed to "X.xml.ant.1", or to
            // ".ant.2" if that exists, and so on, because ChangeExtension replaces only the
            // trailing number. Its .log file is renamed to match.
            if (System.IO.File.Exists(arq_log))
            {
                var tmpNum = 0;
                novo_nome = arq_log + ".ant." + Convert.ToString(tmpNum);
                do
                {
                    tmpNum = tmpNum + 1;
                    novo_nome = System.IO.Path.ChangeExtension(novo_nome, Convert.ToString(tmpNum));
                } while (System.IO.File.Exists(novo_nome));
                System.IO.File.Move(arq_log, novo_nome);
                if (System.IO.File.Exists(pathlog))
                {
                    string novo_log = String.Format("{0}.log", novo_nome);
                    System.IO.File.Move(pathlog, novo_log);
                }
            }

            System.IO.File.Move(fi.FullName, arq_log);

            // Line endings are normalised in two steps. Turning CRLF into LF first keeps the
            // second replace from producing CR CR LF.
            string str = sComentario.Replace("\r\n", "\n");
            str = str.Replace("\n", "\r\n");

            /*** cria arquivo de retorno descrevendo o erro ***/
            sw = System.IO.File.CreateText(pathlog);
            sw.WriteLine(sComentarioPequeno);
            sw.WriteLine("");
            sw.WriteLine(str);
        }
        catch (System.Exception) { }
        finally
        {
            if (sw != null) sw.Dispose();
        }
    }

    /// <summary>
    /// Recursively checks every text node under the given node, including text inside attributes,
    /// which are visited through the same call. It throws on the first value that is empty, starts
    /// or ends with a space, or contains the typographic quote characters tested below. The message
    /// shows the offending element as &lt;name&gt;value&lt;/name&gt;.
    /// </summary>
    internal unsafe static void ValidarPreenchimentoCampos(CEmissaoNFeServico * c, System.Xml.XmlNode node)
    {
        if (node != null)
        {
            foreach(var item in node.ChildNodes)
            {
                var subnode = (System.Xml.XmlNode) item;
                if (subnode == null)
                    continue;

                if (subnode.NodeType == System.Xml.XmlNodeType.Text)
                {
                    string strval;

                    // This check runs before the index checks below, so Value[0] is never read on
                    // an empty string.
                    if (subnode.Value.Length == 0)
                        throw new System.Exception(string.Format("O elemento deve ser preenchido:\r\n<{0}>{1}</{0}>", subnode.ParentNode.Name, subnode.Value));
                    if (subnode.Value[0] == ' ')
                        throw new System.Exception(string.Format("Não incluir 'espaços' no início ou no final de campos numéricos e alfanuméricos:\r\n<{0}>{1}</{0}>", subnode.ParentNode.Name, subnode.Value));
                    if (subnode.Value[subnode.Value.Length - 1] == ' ')
                        throw new System.Exception(string.Format("Não incluir 'espaços' no início ou no final de campos numéricos e alfanuméricos:\r\n<{0}>{1}</{0}>", subnode.ParentNode.Name, subnode.Value));

                    string l_strInvalidChars = "";
                    strval = subnode.Value;
                    foreach (char ch in strval)
                    {
                        if (l_strInvalidChars.IndexOf(ch) != -1)
                            throw new System.Exception(string.Format("A NF-e contém caracteres especiais:\r\n<{0}>{1}</{0}>", subnode.ParentNode.Name, subnode.Value));
                    }

                    if (subnode.Value.Contains("“"))
                        throw new System.Exception(string.Format("“ (aspas) não permitido:\r\n<{0}>{1}</{0}>", subnode.ParentNode.Name, subnode.Value));
                    if (subnode.Value.Contains("‘"))
                        throw new System.Exception(string.Format("‘ (sinal de apóstrofo) não permitido:\r\n<{0}>{1}</{0}>", subnode.ParentNode.Name, subnode.Value));
                }

                // Recursion also descends into text nodes, which have no children, so the call
                // returns immediately for them.
                ValidarPreenchimentoCampos (c, subnode);
            }

            if (node.Attributes != null)
            {
                foreach(var attr in node.Attributes)
                {
                    var subnode = (System.Xml.XmlAttribute) attr;
                    ValidarPreenchimentoCampos (c, subnode);
                }
            }
        }
    }

    /// <summary>
    /// Reports a file as in use when opening it with OpenOrCreate throws any exception. A path that
    /// does not exist is created empty and reported as free.
    /// </summary>
    internal unsafe static bool ArquivoEmUso(CEmissaoNFeServico * c, string Arquivo)
    {
        var bArqEmUso = false;
        try
        {
            System.IO.FileStream fs = new System.IO.FileStream(Arquivo, System.IO.FileMode.OpenOrCreate);
            fs.Close();
        }
#pragma warning disable 168
        catch (System.IO.IOException ex)
        {
            bArqEmUso = true;
        }
        catch (System.Exception ex)
        {
            bArqEmUso = true;
        }
#pragma warning restore 168

        return bArqEmUso;
    }

    /// <summary>
    /// Repeats ArquivoEmUso up to 50 times with 100 ms pauses. It returns true only if the file was
    /// still busy on the last attempt.
    /// </summary>
    internal unsafe static bool ArquivoPermaneceEmUso(CEmissaoNFeServico * c, string Arquivo)
    {
        var tmpOut = 0;
        var bArqEmUso = true;
        do
        {
            bArqEmUso = ArquivoEmUso (c, Arquivo);
            if (bArqEmUso == true)
                System.Threading.Thread.Sleep(100);
            tmpOut = tmpOut + 1;
        } while (bArqEmUso && tmpOut < 50);
        return bArqEmUso;
    }

    /// <summary>
    /// Picks the contingency record of the request's branch: the block at m_iIndiceFilial scaled by
    /// 5598, offset by 3160 when the ide/mod element is "65" and by 2832 when it is "55", absent or
    /// any other value.
    /// </summary>
    internal unsafe static tagREG_NFE_MESTRENFE_CONTINGENCIA_NFSNFEPS * ObterRegistroContingencia(CEmissaoNFeServico * c, CWKRadarRVINFeXMLData ctrl)
    {
        System.Xml.XmlNode node = null;
        if (ctrl != null)
            node = SelecionarNo(ctrl.m_xmlDoc, "NFe", NameSpaceNFe(), "/descendant::NFe:infNFe/NFe:ide/NFe:mod");
        if (node != null)
        {
            if (node.InnerText == "65")
                return (*c).pRegNFeConting + ctrl.m_iIndiceFilial * 5598 + 3160;
            else if (node.InnerText == "55")
                return (*c).pRegNFeConting + ctrl.m_iIndiceFilial * 5598 + 2832;
        }
        return (*c).pRegNFeConting + ctrl.m_iIndiceFilial * 5598 + 2832;
    }

    /// <summary>
    /// Walks the control list from its head and returns the first record whose leading name string
    /// equals sArquivo, ignoring case. It returns null when no record matches.
    /// </summary>
    internal unsafe static tagREG_DADOS_CONTROLE * ProcurarDadosControle(CEmissaoNFeServico * c, string sArquivo)
    {
        for (__POSITION *pos = (*c).pRegControle; pos != null; pos = (*pos).next)
        {
            var ptr = (tagREG_DADOS_CONTROLE *) &(*pos).data;
            if (string.Compare(sArquivo, new string((sbyte *)ptr), true) != 0)
                continue;
            return ptr;
        }
        return null;
    }

    /// <summary>
    /// Stamps the current tick count on the file's control record. It does nothing if no record
    /// exists for the file.
    /// </summary>
    internal unsafe static void IniciarContagemTempo(CEmissaoNFeServico * c, string sArquivo)
    {
        tagREG_DADOS_CONTROLE * reg;

        reg = ProcurarDadosControle(c, sArquivo);
        if (reg != null)
            (*reg).dwTickCount = GetTickCount();
    }

    /// <summary>
    /// Adds one to the duplicate-attempt counter of the file's control record. Missing records are
    /// ignored.
    /// </summary>
    internal unsafe static void IncrementarTentativasDuplicidade(CEmissaoNFeServico * c, string sArquivo)
    {
        tagREG_DADOS_CONTROLE * reg;

        reg = ProcurarDadosControle(c, sArquivo);
        if (reg != null)
            (*reg).bTentativasDuplicidade = (*reg).bTentativasDuplicidade + 1;
    }

    /// <summary>
    /// Compares pointers only, so two distinct objects for the same branch still count as
    /// different.
    /// </summary>
    internal unsafe static bool EhOutraFilial(CWKConfigFactory * c, IWKCN_Filial * pT)
    {
        return (*c).pFilial != pT;
    }

    internal unsafe static CWKCN_EmpStringRetener *ConstruirCWKCN_EmpStringRetener(CWKCN_EmpStringRetener * c)
    {
        (*c).m_pVector = null;
        return c;
    }

    internal unsafe static sbyte ** ObterVetor(CWKCN_EmpStringRetener * c)
    {
        return (sbyte **)(*c).m_pVector;
    }

    /// <summary>
    /// Resets the count and the head, tail and free pointers to empty, then releases the whole
    /// block chain. Nodes must not be used after this call.
    /// </summary>
    internal unsafe static void RemoverTodos(CPtrList * c)
    {
        CPtrList.CNode * pNext;

        pNext = (*c).m_pNodeHead;
        if (pNext != null)
        {
            do
            {
                pNext = (*pNext).pNext;
            } while (pNext != null);
        }
        (*c).m_nCount = 0;
        (*c).m_pNodeHead = null;
        (*c).m_pNodeTail = null;
        (*c).m_pNodeFree = null;
        LiberarCadeiaBlocos((*c).m_pBlocks);
        (*c).m_pBlocks = null;
    }

    /// <summary>
    /// Returns the node reached after nIndex hops from the head. For example, index 2 follows pNext
    /// twice. Indexes outside 0..count-1 return null without walking.
    /// </summary>
    internal unsafe static __POSITION *ProcurarIndice(CPtrList * c, int nIndex)
    {
        CPtrList.CNode * pNode;

        if (nIndex < (*c).m_nCount && nIndex >= 0)
        {
            pNode = (*c).m_pNodeHead;
            if (nIndex != 0)
            {
                do
                {
                    nIndex = nIndex - 1;
                    pNode = (*pNode).pNext;
                } while (nIndex != 0);
            }

            return (__POSITION *) pNode;
        }

        return null;
    }

    internal unsafe static int ObterTamanho(CObArray * c)
    {
        return (*c).m_nSize;
    }

    /// <summary>
    /// Each slot is 4 bytes wide, so index 3 gives byte offset 12 from m_pData. An out-of-range
    /// index is passed to AfxThrowInvalidArgException, and null is returned only if that call
    /// returns.
    /// </summary>
    internal unsafe static sbyte * ObterElemento(CObArray * c, int nIndex)
    {
        if (nIndex >= 0 && nIndex < (*c).m_nSize)
            return (*c).m_pData + (nIndex << 2);
        AfxThrowInvalidArgException();
        return null;
    }

    internal unsafe static sbyte * ObterDados(CObArray * c)
    {
        return (*c).m_pData;
    }

    /// <summary>
    /// Uses the same bounds check and index-times-4 offset as the CObArray overload.
    /// </summary>
    internal unsafe static int * ObterElemento(CDWordArray * c, int nIndex)
    {
        if (nIndex >= 0 && nIndex < (*c).m_nSize)
            return (int *)((nIndex << 2) + (*c).m_pData);
        AfxThrowInvalidArgException();
        return null;
    }

    internal unsafe static int ObterTamanho(CDumbContainer2 * c)
    {
        return (*c).nCount;
    }

    internal unsafe static tagREG_NFEDPEC_RECEPCAO_RESUMONFE_NFSNFEPS * ObterDados(CDumbContainer2 * c)
    {
        return (*c).nElems;
    }

    /// <summary>
    /// Bit 0 of m_nMode clear means storing: the count is written first. When loading, the count is
    /// read and the container is resized before the elements are read. This keeps the count and the
    /// buffer in step, so SerializarElementos fills memory of the right size.
    /// </summary>
    internal unsafe static void Serializar(CDumbContainer2 * c, CArchive * ar)
    {
        if (((*ar).m_nMode & 1) == 0)
        {
            EscreverContagem(ar, (uint)((*c).nCount));
        }
        else
        {
            uint nNewSize;

            nNewSize = LerContagem(ar);
            DefinirTamanho(c, (int)nNewSize, -1);
        }

        SerializarElementos(ar, (*c).nElems, (*c).nCount);
    }

    internal unsafe static int ObterTamanho(CDumbContainer3 * c)
    {
        return (*c).nCount;
    }

    /// <summary>
    /// Frees the element buffer and nulls it, so a second call skips the free, then zeroes both the
    /// capacity and the count.
    /// </summary>
    internal unsafe static void RemoverTodos(CDumbContainer3 * c)
    {
        uint ptr;
        ptr = (uint)((*c).pElems);
        if (ptr != 0)
        {
            LiberarMemoria(ptr);
            (*c).pElems = null;
        }
        (*c).nMax = 0;
        (*c).nCount = 0;
    }

    internal unsafe static tagREG_EVENTONF_RETEVENTO_NFSNFEPS * ObterDados(CDumbContainer3 * c)
    {
        return (*c).pElems;
    }

    /// <summary>
    /// Elements are 2426 bytes apart, the same record size used when this type is serialised. Index
    /// 2 starts at byte 4852.
    /// </summary>
    internal unsafe static tagREG_EVENTONF_RETEVENTO_NFSNFEPS * ObterElemento(CDumbContainer3 * c, int nIndex)
    {
        if (nIndex >= 0 && nIndex < (*c).nCount)
            return (tagREG_EVENTONF_RETEVENTO_NFSNFEPS *)((byte *)(*c).pElems + nIndex * 2426);
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Same count-then-elements order as the CDumbContainer2 overload, with the buffer resized on
    /// load before it is filled.
    /// </summary>
    internal unsafe static void Serializar(CDumbContainer3 * c, CArchive * ar)
    {
        if (((*ar).m_nMode & 1) == 0)
        {
            EscreverContagem(ar, (uint)((*c).nCount));
        }
        else
        {
            uint nNewSize;

            nNewSize = LerContagem(ar);
            DefinirTamanho(c, (int)nNewSize, -1);
        }

        SerializarElementos(ar, (*c).pElems, (*c).nCount);
    }

    internal unsafe static int strcpy_s(sbyte ** _Dest, sbyte * _Source)
    {
        return strcpy_s((sbyte *)_Dest, 300, _Source);
    }

    /// <summary>
    /// Same store and load sequence as the other containers, for the CDumbContainer5 elements.
    /// </summary>
    internal unsafe static void Serializar(CDumbContainer5 * c, CArchive * ar)
    {
        if (((*ar).m_nMode & 1) == 0)
        {
            EscreverContagem(ar, (uint)((*c).nCount));
        }
        else
        {
            uint nNewSize;

            nNewSize = LerContagem(ar);
            DefinirTamanho(c, (int)nNewSize, -1);
        }

        SerializarElementos(ar, (*c).nElems, (*c).nCount);
    }

    /// <summary>
    /// Writes or reads nCount records of 308 bytes in chunks of at most 6972349 records. 6972349 ×
    /// 308 = 2147483492 bytes, which keeps each transfer within a signed 32-bit length. A null
    /// buffer is only accepted with a count of zero.
    /// </summary>
    internal unsafe static void SerializarElementos(CArchive * ar, tagREG_DADOS_CONTROLE * pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        if (((*ar).m_nMode & 1) == 0)
        {
            var byteCount = (uint) nCount;
            var ptr = pElements;

            if (byteCount > 0)
            {
                do
                {
                    uint ChunkLen;
                    if (byteCount < 6972349)
                        ChunkLen = byteCount;
                    else
                        ChunkLen = 6972349;
                    uint i = ChunkLen * 308;
                    Escrever(ar, ptr, i);
                    byteCount = byteCount - ChunkLen;
                    ptr = (tagREG_DADOS_CONTROLE *)((int)i + (long) ptr);
                } while (byteCount > 0);
            }
        }
        else
        {
            var nConstructed = (uint)nCount;
            var pConstruct = pElements;
            if (nConstructed > 0)
            {
                do
                {
                    uint ChunkLen;
                    if (nConstructed < 6972349)
                        ChunkLen = nConstructed;
                    else
                        ChunkLen = 6972349;
                    var bytesshouldread = ChunkLen * 308;
                    // A short read means the archive ended early. The end-of-file archive
                    // exception is raised and the loop stops.
                    if (Ler(ar, pConstruct, bytesshouldread) != bytesshouldread)
                    {
                        AfxThrowArchiveException(CArchiveException.endOfFile, (CFile *)0);
                        break;
                    }

                    nConstructed = nConstructed - ChunkLen;
                    pConstruct = (tagREG_DADOS_CONTROLE *)((int)bytesshouldread + (long) pConstruct);
                } while (nConstructed > 0);
            }
        }
    }

    /// <summary>
    /// Same chunked pattern for 1801-byte records. 1192384 × 1801 = 2147483584 bytes per chunk at
    /// most.
    /// </summary>
    internal unsafe static void SerializarElementos(CArchive * ar, tagREG_NFEDPEC_RECEPCAO_RESUMONFE_NFSNFEPS * pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        if (((*ar).m_nMode & 1) == 0)
        {
            var byteCount = (uint) nCount;
            var ptr = pElements;

            if (byteCount > 0)
            {
                do
                {
                    uint ChunkLen;
                    if (byteCount < 1192384)
                        ChunkLen = byteCount;
                    else
                        ChunkLen = 1192384;
                    uint i = ChunkLen * 1801;
                    Escrever(ar, ptr, i);
                    byteCount = byteCount - ChunkLen;
                    ptr = (tagREG_NFEDPEC_RECEPCAO_RESUMONFE_NFSNFEPS *)((int)i + (long) ptr);
                } while (byteCount > 0);
            }
        }
        else
        {
            var nConstructed = (uint)nCount;
            var pConstruct = pElements;
            if (nConstructed > 0)
            {
                do
                {
                    uint ChunkLen;
                    if (nConstructed < 1192384)
                        ChunkLen = nConstructed;
                    else
                        ChunkLen = 1192384;
                    var bytesshouldread = ChunkLen * 1801;
                    if (Ler(ar, pConstruct, bytesshouldread) != bytesshouldread)
                    {
                        AfxThrowArchiveException(CArchiveException.endOfFile, (CFile *)0);
                        break;
                    }

                    nConstructed = nConstructed - ChunkLen;
                    pConstruct = (tagREG_NFEDPEC_RECEPCAO_RESUMONFE_NFSNFEPS *)((int)bytesshouldread + (long) pConstruct);
                } while (nConstructed > 0);
            }
        }
    }

    /// <summary>
    /// Same chunked pattern for 2426-byte records. 885195 × 2426 = 2147483070 bytes per chunk at
    /// most.
    /// </summary>
    internal unsafe static void SerializarElementos(CArchive * ar, tagREG_EVENTONF_RETEVENTO_NFSNFEPS * pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        if (((*ar).m_nMode & 1) == 0)
        {
            var byteCount = (uint) nCount;
            var ptr = pElements;

            if (byteCount > 0)
            {
                do
                {
                    uint ChunkLen;
                    if (byteCount < 885195)
                        ChunkLen = byteCount;
                    else
                        ChunkLen = 885195;
                    uint i = ChunkLen * 2426;
                    Escrever(ar, ptr, i);
                    byteCount = byteCount - ChunkLen;
                    ptr = (tagREG_EVENTONF_RETEVENTO_NFSNFEPS *)((int)i + (long) ptr);
                } while (byteCount > 0);
            }
        }
        else
        {
            var nConstructed = (uint)nCount;
            var pConstruct = pElements;
            if (nConstructed > 0)
            {
                do
                {
                    uint ChunkLen;
                    if (nConstructed < 885195)
                        ChunkLen = nConstructed;
                    else
                        ChunkLen = 885195;
                    var bytesshouldread = ChunkLen * 2426;
                    if (Ler(ar, pConstruct, bytesshouldread) != bytesshouldread)
                    {
                        AfxThrowArchiveException(CArchiveException.endOfFile, (CFile *)0);
                        break;
                    }

                    nConstructed = nConstructed - ChunkLen;
                    pConstruct = (tagREG_EVENTONF_RETEVENTO_NFSNFEPS *)((int)bytesshouldread + (long) pConstruct);
                } while (nConstructed > 0);
            }
        }
    }

    /// <summary>
    /// Same chunked pattern for 12-byte records. 178956970 × 12 = 2147483640 bytes per chunk at
    /// most.
    /// </summary>
    internal unsafe static void SerializarElementos(CArchive * ar, tagREG_NFE_MONTADOCUMENTO_DOCUMENTOPS * pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        if (((*ar).m_nMode & 1) == 0)
        {
            var byteCount = (uint) nCount;
            var ptr = pElements;

            if (byteCount > 0)
            {
                do
                {
                    uint ChunkLen;
                    if (byteCount < 178956970)
                        ChunkLen = byteCount;
                    else
                        ChunkLen = 178956970;
                    uint i = ChunkLen * 12;
                    Escrever(ar, ptr, i);
                    byteCount = byteCount - ChunkLen;
                    ptr = (tagREG_NFE_MONTADOCUMENTO_DOCUMENTOPS *)((int)i + (long) ptr);
                } while (byteCount > 0);
            }
        }
        else
        {
            var nConstructed = (uint)nCount;
            var pConstruct = pElements;
            if (nConstructed > 0)
            {
                do
                {
                    uint ChunkLen;
                    if (nConstructed < 178956970)
                        ChunkLen = nConstructed;
                    else
                        ChunkLen = 178956970;
                    var bytesshouldread = ChunkLen * 12;
                    if (Ler(ar, pConstruct, bytesshouldread) != bytesshouldread)
                    {
                        AfxThrowArchiveException(CArchiveException.endOfFile, (CFile *)0);
                        break;
                    }

                    nConstructed = nConstructed - ChunkLen;
                    pConstruct = (tagREG_NFE_MONTADOCUMENTO_DOCUMENTOPS *)((int)bytesshouldread + (long) pConstruct);
                } while (nConstructed > 0);
            }
        }
    }

    /// <summary>
    /// Byte-sized elements, so each chunk is up to 2147483647 elements and that many bytes, with no
    /// multiplication.
    /// </summary>
    internal unsafe static void SerializarElementos(CArchive * ar, bool * pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        if (((*ar).m_nMode & 1) == 0)
        {
            var byteCount = (uint) nCount;
            var ptr = pElements;

            if (byteCount > 0)
            {
                do
                {
                    uint ChunkLen;
                    if (byteCount < 2147483647)
                        ChunkLen = byteCount;
                    else
                        ChunkLen = 2147483647;
                    Escrever(ar, ptr, ChunkLen);
                    byteCount = byteCount - ChunkLen;
                    ptr = (bool *)((int)ChunkLen + (long) ptr);
                } while (byteCount > 0);
            }
        }
        else
        {
            var nConstructed = (uint)nCount;
            var pConstruct = pElements;
            if (nConstructed > 0)
            {
                do
                {
                    uint ChunkLen;
                    if (nConstructed < 2147483647)
                        ChunkLen = nConstructed;
                    else
                        ChunkLen = 2147483647;
                    var bytesshouldread = ChunkLen;
                    if (Ler(ar, pConstruct, bytesshouldread) != bytesshouldread)
                    {
                        AfxThrowArchiveException(CArchiveException.endOfFile, (CFile *)0);
                        break;
                    }

                    nConstructed = nConstructed - ChunkLen;
                    pConstruct = (bool *)((int)bytesshouldread + (long) pConstruct);
                } while (nConstructed > 0);
            }
        }
    }

    /// <summary>
    /// Reinterprets the object's own address as its record, so the returned pointer aliases the
    /// object and lives only as long as it does.
    /// </summary>
    internal unsafe static REG_WKDMA *ObterRegistro(CWKDma * c)
    {
        return (REG_WKDMA *)c;
    }

    /// <summary>
    /// Frees both strings with CoTaskMemFree, nulls them and zeroes their capacities. A second call
    /// finds null pointers and only resets the sizes.
    /// </summary>
    internal unsafe static void RELEASE_REG_NFESTATUSSERVICONF_RET_NFSNFEPS(tagREG_NFESTATUSSERVICONF_RET_NFSNFEPS * pReg)
    {
        var ptr = (uint)(*pReg).pszVersao;
        if (ptr != 0)
        {
            CoTaskMemFree(ptr);
            (*pReg).pszVersao = null;
        }
        (*pReg).nMaxVersao = 0;

        ptr = (uint)(*pReg).pszProtocoloRecebimento;
        if (ptr != 0)
        {
            CoTaskMemFree(ptr);
            (*pReg).pszProtocoloRecebimento = null;
        }
        (*pReg).nMaxProtocoloRecebimento = 0;
    }

    /// <summary>
    /// Initialises the object through DefinirData with the given day, month and year, then returns
    /// the same pointer for chaining.
    /// </summary>
    internal unsafe static CWKDmaUSHORT * ConstruirCWKDmaUSHORT(CWKDmaUSHORT * c, ushort iDia, ushort iMes, ushort iAno)
    {
        DefinirData(c, iDia, iMes, iAno);
        return c;
    }
}
