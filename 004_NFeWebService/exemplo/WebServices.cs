/*
 * Runs one SEFAZ web-service job from the command line. Executar splits the arguments into
 * positional values and --name options, writes the output folder and certificate path into the
 * host's connection record, and builds the web-service and call settings for a CServicoSEFAZ. Each
 * job then goes through Registro, which allocates and zeroes its reply record in unmanaged memory,
 * runs the call, prints the record through Mostrar and frees it. ConfiarNaAC, reached only through
 * --ca, replaces the process-wide server-certificate check and also stores it as the value that
 * CWSDL_SEFAZ_WCF.Chamar restores after each call. Executar returns 0 after a job and 2 when the
 * arguments fit no job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace NFLNFe.Exemplo
{
    /// <summary>
    /// The desktop host's part for the NF-e/CT-e web-service jobs: fills the connection and the call
    /// settings, allocates the reply record in unmanaged memory as the host does, runs the job through
    /// CServicoSEFAZ and prints the record.
    /// sefaz &lt;url&gt; &lt;job&gt; [arguments] [--pfx file --senha pwd] [--ca file] [--wsdl] [--uf n] [--ambiente n] [--tentativas n] [--pasta dir]
    /// </summary>
    internal static unsafe class WebServices
    {
        /// <summary>
        /// Printed to stderr when fewer than two positional values are given, or when the job name
        /// or its argument count matches no case of the switch in Executar.
        /// </summary>
        private const string Uso = "uso: sefaz <url> <serviço> [argumentos] [--pfx arquivo --senha senha] [--ca ca.crt] [--wsdl] [--uf 43] [--ambiente 2] [--tentativas 3] [--pasta saída]\n" +
            "     serviços: status | autorizar <nfe.xml> <idLote> [sinc] | recibo <nRec> | consultar <chNFe> | inutilizar <ano> <CNPJ> <mod> <série> <nIni> <nFin> <justificativa>\n" +
            "               cancelar <chNFe> <nProt> <justificativa> | cadastro <UF> <CNPJ> | distribuir <CNPJ> <ultNSU> | cce <chNFe> <CNPJ> <nSeqEvento> <correção>\n" +
            "               evcancelar <chNFe> <CNPJ> <nProt> <justificativa> | manifestar <chNFe> <CNPJ> <tpEvento> [justificativa (210240)] | destinadas <CNPJ> <ultNSU>\n" +
            "               baixar <CNPJ> <chNFe> | cte-status | cte-consultar <chCTe> | cte-cancelar <chCTe> <CNPJ> <nProt> <justificativa>";

        /// <summary>
        /// WSDL file per job, used only with --wsdl. Jobs absent here (cancelar, cadastro's
        /// siblings destinadas and baixar, the event jobs and cte-cancelar) get an empty WSDL name
        /// even when the flag is given.
        /// </summary>
        private static readonly Dictionary<string, string> Wsdl = new Dictionary<string, string>
        {
            ["status"] = "NfeStatusServico2.wsdl", ["autorizar"] = "NfeAutorizacao.wsdl", ["recibo"] = "NfeRetAutorizacao.wsdl",
            ["consultar"] = "NfeConsulta2.wsdl", ["inutilizar"] = "NfeInutilizacao2.wsdl", ["cadastro"] = "CadConsultaCadastro2.wsdl",
            ["distribuir"] = "NFeDistribuicaoDFe.wsdl", ["cte-status"] = "CteStatusServico.wsdl", ["cte-consultar"] = "CteConsulta.wsdl",
        };

        /// <summary>
        /// argumentos[0] is never read. Of the positional values, the first is the URL, the second
        /// the job name and the rest are the job's own arguments.
        /// </summary>
        internal static int Executar(CConexaoWebServiceNFeBase* conexao, string[] argumentos)
        {
            var opcoes = new Dictionary<string, string>();
            var args = new List<string>();
            for (int i = 1; i < argumentos.Length; i++)
                if (argumentos[i] == "--wsdl") opcoes["wsdl"] = "1";
                else if (argumentos[i].StartsWith("--") && i + 1 < argumentos.Length) opcoes[argumentos[i].Substring(2)] = argumentos[++i];
                else args.Add(argumentos[i]);
            // Both the URL and the job name are needed before anything is set up.
            if (args.Count < 2)
            {
                Console.Error.WriteLine(Uso);
                return 2;
            }
            // Looks up an option, falling back to the given default when it was not passed.
            string Opcao(string nome, string padrao) => opcoes.TryGetValue(nome, out string v) ? v : padrao;
            string servico = args[1];
            // The UF defaults to 43; a non-numeric --uf makes Convert.ToInt32 throw before any
            // call is made.
            int iUF = Convert.ToInt32(Opcao("uf", "43"));
            string pasta = Path.GetFullPath(Opcao("pasta", "."));
            // Created before its path is copied into the record; an existing folder is left as it
            // is.
            Directory.CreateDirectory(pasta);
            // The same folder serves as both the XML and the temp path, each copied into a
            // 300-element fixed buffer.
            Module1.CopiarTexto(pasta, conexao->m_szPathXML, 300);
            Module1.CopiarTexto(pasta, conexao->m_szPathTemp, 300);
            Module1.CopiarTexto(Path.GetFullPath(Opcao("pfx", "")), conexao->m_szArquivoCertificado, 300);
            // Without --ca the process keeps its current certificate check.
            if (opcoes.TryGetValue("ca", out string ca))
                ConfiarNaAC(new X509Certificate2(ca));

            // --ambiente defaults to 2 and is parsed as sbyte; the WSDL name is passed only when
            // --wsdl was given and the job has an entry in the Wsdl map.
            var webService = new CNFE_WebService(Convert.ToSByte(Opcao("ambiente", "2")), 0, 0, "", servico, args[0], opcoes.ContainsKey("wsdl") && Wsdl.ContainsKey(servico) ? Wsdl[servico] : "");
            // --senha goes into sServicoSEFAZ and --tentativas into ulTimeOut, defaulting to empty
            // and 1.
            var cfg = new tagREG_REG_WSDL_CFG_NFSNFEPS
            {
                sServicoSEFAZ = Opcao("senha", ""), ulVersao = 30000, ulTimeOut = Convert.ToUInt32(Opcao("tentativas", "1")),
                sCidadeUF = "", sCidade = "", sUF = "", sProxy = "",
            };
            var sefaz = new CServicoSEFAZ(conexao, webService, cfg, 0);
            // Only the job's own arguments; for "consultar <chNFe>" this is [chNFe].
            string[] a = args.Skip(2).ToArray();
            // Local time with its UTC offset (for example "-03:00"); only the cce and evcancelar
            // messages use it.
            string dhEvento = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            // A case whose when-guard fails is skipped, so a known job with the wrong argument
            // count drops out of the switch to the usage text below.
            switch (servico)
            {
                case "status":
                    // NF-e jobs here send data version "3.10" unless they build their own message.
                    return Registro<tagREG_NFESTATUSSERVICONF_RET_NFSNFEPS>(p => sefaz.StatusServicoNF(iUF, "3.10", p),
                        p => Mostrar(&p->m_pOpRetBase, p->cStat, new string(p->xMotivo), "versao=" + p->versao + " tMed=" + p->tMed + " dhRecbto=" + new string(p->dhRecbto)));
                // autorizar and recibo share one reply record. For autorizar, a[0] is the XML file
                // and a[1] the idLote; synchronous mode is asked for only with exactly three
                // arguments whose last is "sinc", so four arguments pass the guard but run
                // asynchronously.
                case "autorizar" when a.Length >= 2:
                case "recibo" when a.Length == 1:
                    return Registro<tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS>(p =>
                    {
                        if (servico == "recibo") sefaz.ConsultarRecibo(iUF, "3.10", a[0], p);
                        else sefaz.AutorizarLote(iUF, "3.10", a[1], a.Length == 3 && a[2] == "sinc", new[] { a[0] }, p);
                    }, p => Mostrar(&p->m_pOpRetBase, p->Versionamento.req_ced_orgao_erro, new string(&p->xDescErro),
                        "nRec=" + new string(&p->Versionamento.xNomeTAGDescRespostaErroRecife) + " protNFe: cStat=" + p->Versionamento.itgna_ced_orgao_erro +
                        " nProt=" + p->Versionamento.req_centro_custo + " chNFe=" + new string(&p->dfe_id.cTMPerio) + " xMotivo=" + new string(&p->dfe_id.cDigito2)));
                // One argument, the access key.
                case "consultar" when a.Length == 1:
                    return Registro<tagREG_NFECONSULTANF_RET_NFSNFEPS>(p => sefaz.ConsultarSituacaoNF(iUF, "3.10", a[0], p),
                        p => Mostrar(&p->m_pOpRetBase, p->cStat, new string(p->xMotivo), "protNFe: cStat=" + p->protNFe.cStat + " nProt=" + p->protNFe.nProt + " digVal=" + new string(p->protNFe.digVal)));
                // The seven arguments are passed in the order the usage text lists them.
                case "inutilizar" when a.Length == 7:
                    return Registro<tagREG_NFEINUTILIZACAO_RET_NFSNFEPS>(p => sefaz.InutilizarNumeracao(iUF, "3.10", a[0], a[1], a[2], a[3], a[4], a[5], a[6], p),
                        p => Mostrar(&p->m_pOpRetBase, p->ul_codigoReposta, new string(p->msg_mensagemResposta), "nProt=" + p->ll_numeroRecibo + " Id=" + new string(p->msg_detEvento)));
                // Unlike the other NF-e jobs, CancelarNF is given no data version.
                case "cancelar" when a.Length == 3:
                    return Registro<tagREG_NFECANCELAMENTO_RET_NFSNFEPS>(p => sefaz.CancelarNF(iUF, a[0], a[1], a[2], p),
                        p => Mostrar(&p->m_pOpRetBase, p->cStat, new string(p->xMotivo), "nProt=" + p->nProt + " chNFe=" + new string(p->chNFe)));
                case "cadastro" when a.Length == 2:
                    // Room for 10 entries, and 10 is passed as the limit; ConsultarCadastro's
                    // return value n tells Mostrar how many of them to print.
                    var infCad = (tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS*)Marshal.AllocHGlobal(10 * sizeof(tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS));
                    // The entries sit outside Registro's record, so they are freed here, after
                    // Registro has printed them and also when the job throws.
                    try
                    {
                        // Captured by both lambdas: the job sets it, and Mostrar reads it
                        // afterwards, which only works because Registro runs the job before the
                        // printer.
                        int n = 0;
                        return Registro<tagREG_NFECONSULTACADASTRO_RET_NFSNFEPS>(p => n = sefaz.ConsultarCadastro(iUF, "2.00", a[0], a[1], p, infCad, 10),
                            p => Mostrar(&p->m_pOpRetBase, p->cStat, new string(p->xMotivo), string.Concat(Enumerable.Range(0, n).Select(i =>
                                "\ninfCad: IE=" + new string(infCad[i].IE) + " CNPJ=" + new string(infCad[i].CNPJ) + " xNome=" + new string(infCad[i].xNome) + " cSit=" + new string(infCad[i].cSit)))));
                    }
                    finally { Marshal.FreeHGlobal((IntPtr)infCad); }
                // The three distribution jobs share one reply record; destinadas passes fixed "0"
                // and "0" and parses a[1] as Int64, so a non-numeric NSU throws there.
                case "distribuir" when a.Length == 2:
                case "destinadas" when a.Length == 2:
                case "baixar" when a.Length == 2:
                    return Registro<tagREG_NFEDISTDFEINTERESSE_RET_NFSNFEPS>(p =>
                    {
                        if (servico == "distribuir") sefaz.DistribuirDFe(iUF, a[0], a[1], p);
                        else if (servico == "destinadas") sefaz.ConsultarNFeDestinadas(iUF, a[0], "0", "0", Convert.ToInt64(a[1]), p);
                        else sefaz.BaixarNFe(iUF, a[0], a[1], p);
                    }, p => Mostrar(&p->m_pOpRetBase, p->ul_codigoReposta, new string(p->msg_mensagemResposta), "versao=" + p->vs_versao));
                // The event jobs build their message text with Module1 first and all send it
                // through EnviarEvento.
                case "cce" when a.Length == 4:
                case "evcancelar" when a.Length == 4:
                case "manifestar" when a.Length == 3 || a.Length == 4:
                    // cce maps to 110110, evcancelar to 110111, and manifestar takes the event
                    // type from a[2].
                    string tpEvento = servico == "cce" ? "110110" : servico == "evcancelar" ? "110111" : a[2];
                    // Only cce takes a sequence number, from a[2], parsed and reprinted so "03"
                    // becomes "3"; the other events always use "1".
                    string nSeqEvento = servico == "cce" ? Convert.ToInt32(a[2]).ToString() : "1";
                    // Example: cce with key K and sequence "3" gives "ID110110" + K + "03". The
                    // lote is the current time as yyMMddHHmmss, twelve digits.
                    string id = "ID" + tpEvento + a[0] + nSeqEvento.PadLeft(2, '0'), lote = DateTime.Now.ToString("yyMMddHHmmss");
                    // Read back from the web-service object so the message uses the same
                    // environment as the --ambiente value.
                    sbyte amb = webService.m_cAmbiente;
                    // Only manifestar uses this text; any tpEvento other than the three listed
                    // gets "Ciencia da Operacao".
                    string descricao = tpEvento == "210200" ? "Confirmacao da Operacao" : tpEvento == "210220" ? "Desconhecimento da Operacao" : tpEvento == "210240" ? "Operacao nao Realizada" : "Ciencia da Operacao";
                    // cce and evcancelar put the UF in the message, while manifestar passes the
                    // fixed value 91 in that place; the manifest justification a[3] is sent only
                    // when four arguments were given, otherwise null.
                    string mensagem = servico == "cce" ? Module1.MensagemCartaCorrecao(conexao, lote, id, (ushort)iUF, amb, 1, a[1], a[0], dhEvento, tpEvento, nSeqEvento, "Carta de Correcao", a[3], "1.00")
                        : servico == "evcancelar" ? Module1.MensagemEventoCancelamento(conexao, lote, id, (ushort)iUF, amb, 1, a[1], a[0], dhEvento, tpEvento, "1", "Cancelamento", Convert.ToInt64(a[2]), a[3], "1.00")
                        : Module1.MensagemEvento(conexao, lote, id, 91, amb, 1, a[1], a[0], dhEvento, tpEvento, "1", descricao, a.Length == 4 ? a[3] : null, "1.00");
                    // The event record has no base head, so Mostrar gets null and prints no error
                    // line.
                    return Registro<tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS>(p => sefaz.EnviarEvento(iUF, mensagem, p),
                        p => Mostrar(null, p->retEvento.cStat, new string(p->retEvento.xMotivo), "nProt=" + p->retEvento.nProt + " tpEvento=" + p->retEvento.tpEvento + " evento Id=" + new string(p->evento.Id)));
                // The CT-e jobs send data version "2.00".
                case "cte-status":
                    return Registro<tagREG_CTESTATUSSERVICOCT_RET_NFSNFEPS>(p => sefaz.StatusServicoCT(iUF, "2.00", p),
                        p => Mostrar(&p->m_pOpRetBase, p->ul_codigoReposta, new string(p->msg_mensagemResposta), "tMed=" + p->ul_tempoMedio + " dhRecbto=" + new string(p->dt_respostaData)));
                case "cte-consultar" when a.Length == 1:
                    return Registro<tagREG_CTECONSULTACT_RET_NFSNFEPS>(p => sefaz.ConsultarSituacaoCT(iUF, "2.00", a[0], p),
                        p => Mostrar(&p->m_pOpRetBase, p->cStat, new string(p->xMotivo), "protCTe: cStat=" + p->protCTe.cStat + " nProt=" + p->protCTe.nProt + " chCTe=" + new string(p->protCTe.chCTe)));
                // Cancels through an event record, so, as with the NF-e events, there is no base
                // head to print.
                case "cte-cancelar" when a.Length == 4:
                    return Registro<tagREG_EVENTOCT_PROCEVENTOCTE_NFSNFEPS>(p => sefaz.CancelarCTe(iUF, "2.00", a[0], a[1], a[2], a[3], p),
                        p => Mostrar(null, p->rregretEvento.ul_cStat, new string(p->rregretEvento.em_MotivocStat), "nProt=" + p->rregretEvento.ll_numeroRegistroEvento + " tpEvento=" + p->eventoCTe.ul_tpEvento + " evento Id=" + new string(p->eventoCTe.msg_Id)));
            }
            // Reached when the job name is unknown or its when-guard failed.
            Console.Error.WriteLine(Uso);
            return 2;
        }

        /// <summary>
        /// A generic Action&lt;T*&gt; is not allowed because pointer types cannot be generic
        /// arguments, hence this delegate that takes the pointer directly.
        /// </summary>
        private delegate void Acao<T>(T* p) where T : unmanaged;

        /// <summary>A zeroed record in unmanaged memory, as the host hands it in; printed after the job.</summary>
        private static int Registro<T>(Acao<T> job, Acao<T> mostrar) where T : unmanaged
        {
            // AllocHGlobal returns uninitialised memory, so the record is zeroed before the job;
            // fields the job leaves unset then print as 0 or as empty text.
            var p = (T*)Marshal.AllocHGlobal(sizeof(T));
            try
            {
                *p = default(T);
                // The printer runs only when the job returns; if the job throws, the record is
                // still freed and the exception goes to the caller.
                job(p);
                mostrar(p);
                // Success here means the call returned, not that SEFAZ accepted it; the cStat
                // printed by Mostrar says that.
                return 0;
            }
            finally { Marshal.FreeHGlobal((IntPtr)p); }
        }

        /// <summary>
        /// Prints the head's error text, when there is one, and then cStat, xMotivo and the
        /// job-specific detail on one line.
        /// </summary>
        private static void Mostrar(tagREG_BASE_RET_NFSNFEPS* pBase, int cStat, string xMotivo, string detalhe)
        {
            // pBase is null for the event records; a nonzero iCodigo is what
            // Module1.TrataExcecaoBasica2 writes after an exception.
            if (pBase != null && pBase->iCodigo != 0)
                Console.WriteLine("erro: " + new string(pBase->sMensagem));
            Console.WriteLine("cStat=" + cStat + " xMotivo=" + xMotivo + " " + detalhe);
        }

        /// <summary>Start-up of the host: server certificates that chain to the given authority are trusted (the stand-in's test CA).</summary>
        internal static void ConfiarNaAC(X509Certificate2 ac)
        {
            // Replaces the process-wide check: a server certificate passes only when it chains to
            // the given authority.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, certificado, cadeia, erros) =>
            {
                var c = new X509Chain();
                // Revocation is not checked, so the chain builds without network access to
                // revocation lists.
                c.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                // Lets a chain end at a root that is not in the machine store; the thumbprint test
                // below then requires that root to be exactly the given authority.
                c.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                c.ChainPolicy.ExtraStore.Add(ac);
                // Example: a server certificate issued by some other root may still build under
                // the flag, but its last chain element is that other root, so the thumbprints
                // differ and it is refused.
                return c.Build(new X509Certificate2(certificado)) && c.ChainElements[c.ChainElements.Count - 1].Certificate.Thumbprint == ac.Thumbprint;
            };
            // Chamar restores ServerCertificateValidationCallback from this value after every
            // call, so storing it here keeps the check in force after the first call instead of
            // reverting.
            RENLELIO.CVariaveisPublicasOriginais.RemoteCertificateValidationCallback = System.Net.ServicePointManager.ServerCertificateValidationCallback;
        }
    }
}
