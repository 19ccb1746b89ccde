/*
 * Drives the library's NF-e monitors and portal clients from the command line. Monitor parses the
 * options, creates the working subfolders under the given folder, copies their paths into the
 * caller's connection record and into zeroed unmanaged records, builds a CMonitorNFe over them and
 * runs the chosen service once or in a loop; the four unmanaged blocks live only for that call and
 * are freed in its finally. Portal builds a web-service client for the URL argument and runs one
 * request, turning the reply into exit code 0 or 1. Both go through Opcoes, so --ca is handled
 * before any request, and both return 2 when the arguments don't fit the usage text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace NFLNFe.Exemplo
{
    /// <summary>
    /// The desktop host's part for the NF-e monitors and the portal services: allocates the monitor and the
    /// folder records in unmanaged memory as the host does, fills them from one base folder
    /// (root = the folder: wsdl.dat, NFeWKConfig.xml, NFeEmail.eml; solicitacoes/ watched, controle/, log/,
    /// nfe/ for the authorized NF-e, temp/), runs one pass of the monitor (or, with --continuo, one on each
    /// folder change or interval until Ctrl-C) and prints what it did.
    /// </summary>
    internal static unsafe class Monitores
    {
        /// <summary>
        /// Usage text that Monitor and Portal print to standard error, together with exit code 2,
        /// whenever the arguments don't fit.
        /// </summary>
        private const string Uso = "uso: monitor emissao|distribuicao|impressao|armazenamento <pasta> [--sefaz URL] [--faturamento URL] [--portal URL]\n" +
            "         [--usuario U --senha S] [--pfx arquivo --senha-pfx S] [--smtp host:porta] [--remetente e-mail] [--ca ca.pem] [--ambiente 2] [--continuo]\n" +
            "     portal <url> login <usuário> <senha> | guardar <usuário> <senha> <arquivo.xml> | bloqueio <nfe.xml> | utilizacao <arquivo.xml> [--ca ca.pem]";

        /// <summary>
        /// Splits the arguments after the command word: each "--name value" pair goes into the
        /// returned dictionary under name without the dashes, --continuo is stored as "1" because
        /// it takes no value, and everything else is appended in order to args. For example,
        /// "monitor emissao C:\nfe --ambiente 1" gives args = [emissao, C:\nfe] and
        /// opcoes["ambiente"] = "1"; a repeated option keeps its last value.
        /// </summary>
        private static Dictionary<string, string> Opcoes(string[] argumentos, List<string> args)
        {
            var opcoes = new Dictionary<string, string>();
            // Starts at 1 to skip the command word in argumentos[0]; a trailing --name with
            // nothing after it fails the bounds check and is kept as a plain argument.
            for (int i = 1; i < argumentos.Length; i++)
                if (argumentos[i] == "--continuo") opcoes["continuo"] = "1";
                else if (argumentos[i].StartsWith("--") && i + 1 < argumentos.Length) opcoes[argumentos[i].Substring(2)] = argumentos[++i];
                else args.Add(argumentos[i]);
            // Handled here, before either caller sends anything, so the certificate from --ca is
            // already passed to WebServices.ConfiarNaAC when the first request is made.
            if (opcoes.TryGetValue("ca", out string ca))
                WebServices.ConfiarNaAC(new X509Certificate2(ca));
            return opcoes;
        }

        /// <summary>
        /// Allocates iTamanho bytes of unmanaged memory and zeroes them byte by byte, because
        /// AllocHGlobal leaves the contents undefined; every field the code does not fill stays
        /// zero. The caller owns the block and must release it with Marshal.FreeHGlobal.
        /// </summary>
        private static byte* Registro(int iTamanho)
        {
            var p = (byte*)Marshal.AllocHGlobal(iTamanho);
            for (int i = 0; i < iTamanho; i++) p[i] = 0;
            return p;
        }

        /// <summary>
        /// Runs one NF-e monitor over the folder in args[1]; returns 2 on bad usage, otherwise 0
        /// after a single pass or after Ctrl-C ends continuous mode. Exceptions propagate to the
        /// caller, but only after finally has freed the records.
        /// </summary>
        internal static int Monitor(CConexaoWebServiceNFeBase* conexao, string[] argumentos)
        {
            var args = new List<string>();
            var opcoes = Opcoes(argumentos, args);
            // Exactly two plain arguments are required: the monitor kind and the base folder.
            if (args.Count != 2)
            {
                Console.Error.WriteLine(Uso);
                return 2;
            }
            // Looks up an option by name and falls back to padrao when it was not given.
            string Opcao(string nome, string padrao) => opcoes.TryGetValue(nome, out string v) ? v : padrao;
            // Made absolute so every path written into the records does not depend on the working
            // directory.
            string pasta = Path.GetFullPath(args[1]);
            // CreateDirectory leaves existing folders alone, so repeated runs reuse the same tree.
            foreach (string sub in new[] { "solicitacoes", "controle", "log", "nfe", "temp" })
                Directory.CreateDirectory(Path.Combine(pasta, sub));
            // Each path is copied with the limit 300. The connection record belongs to the caller
            // and outlives this method, so these paths stay in it after Monitor returns.
            Module1.CopiarTexto(Path.Combine(pasta, "temp"), conexao->m_szPathTemp, 300);
            Module1.CopiarTexto(Path.Combine(pasta, "nfe"), conexao->m_szPathXML, 300);
            // The certificate path is set only when --pfx is given; otherwise that field stays as
            // the caller left it, which Program.Main zeroes.
            if (opcoes.ContainsKey("pfx"))
                Module1.CopiarTexto(Path.GetFullPath(opcoes["pfx"]), conexao->m_szArquivoCertificado, 300);

            // Records the host hands in: root folder (@0), NF-e folder (@1200), master record with the SMTP account.
            byte* raiz = Registro(2700), diretorios = Registro(2700), mestre = Registro(3101);
            // The service record is sized for CEmissaoNFeServico and is cast below to the other
            // service types and to CAutoRun. The Ctrl-C stop request and the loop's stop check
            // therefore both act on this one block.
            byte* servico = Registro(sizeof(CEmissaoNFeServico));
            // The finally frees all four records on every exit, including the early return for an
            // unknown kind and any exception.
            try
            {
                Module1.CopiarTexto(pasta, (sbyte*)raiz, 300);
                Module1.CopiarTexto(Path.Combine(pasta, "nfe"), (sbyte*)(diretorios + 1200), 300);
                string[] smtp = Opcao("smtp", "127.0.0.1:8025").Split(':');
                Module1.CopiarTexto(smtp[0], (sbyte*)(mestre + 1900), 300);
                *(ushort*)(mestre + 690) = Convert.ToUInt16(smtp[1]);
                Module1.CopiarTexto(Opcao("remetente", "nfe@localhost"), (sbyte*)(mestre + 2800), 300);
                // The monitor holds raw pointers into the records above, so it is only usable
                // inside this try block. --ambiente defaults to 2 and must fit in a signed byte.
                var monitor = new CMonitorNFe
                {
                    m_pRegDiretoriosRaiz = (tagREG_RAIZ_DIRETORIOS_NFSNFEPS*)raiz, m_pRegDiretoriosNFe = (tagREG_NFE_DIRETORIOS_NFSNFEPS*)diretorios,
                    m_pConexao = conexao, m_pRegMestreNFe = (tagREG_NFE_MESTRE_NFSNFEPS*)mestre, m_sSenhaCertificado = Opcao("senha-pfx", ""),
                    m_sEnderecoSefaz = Opcao("sefaz", ""), m_cAmbiente = Convert.ToSByte(Opcao("ambiente", "2")),
                    m_sEnderecoFaturamento = Opcao("faturamento", ""), m_sEnderecoPortal = Opcao("portal", ""),
                    m_sUsuarioPortal = Opcao("usuario", ""), m_sSenhaPortal = Opcao("senha", ""),
                };
                // The watched, control and log folders go into the service record; the NF-e and
                // temp folders were already written into the connection and directory records.
                var emissao = (CEmissaoNFeServico*)servico;
                Module1.CopiarTexto(Path.Combine(pasta, "solicitacoes"), emissao->sPastaMonitorada, 300);
                Module1.CopiarTexto(Path.Combine(pasta, "controle"), emissao->sPastaControle, 300);
                Module1.CopiarTexto(Path.Combine(pasta, "log"), emissao->sPastaLog, 300);

                // passo runs one pass of the chosen service and returns the count that Relatar
                // prints as handled requests. ObterIntervalo fills iIntervalo, the sleep between
                // passes that continuous mode uses for every kind except emissao.
                Func<int> passo;
                int iIntervalo = 0;
                switch (args[0])
                {
                    case "emissao": passo = () => monitor.ExecutarEmissao(emissao); Module1.ObterIntervalo(emissao, &iIntervalo); break;
                    case "distribuicao": passo = () => monitor.ExecutarDistribuicao((CDistribuicaoNFeServico*)servico); Module1.ObterIntervalo((CDistribuicaoNFeServico*)servico, &iIntervalo); break;
                    case "impressao": passo = () => monitor.ExecutarImpressao((CImpressaoNFeServico*)servico); Module1.ObterIntervalo((CImpressaoNFeServico*)servico, &iIntervalo); break;
                    case "armazenamento": passo = () => monitor.ExecutarArmazenamento((CWKPortalArmazenamento*)servico); Module1.ObterIntervalo((CWKPortalArmazenamento*)servico, &iIntervalo); break;
                    // An unknown kind still goes through finally, so the records are freed.
                    default: Console.Error.WriteLine(Uso); return 2;
                }
                // Without --continuo the service runs once, and its count and the folder contents
                // are printed even when nothing was handled.
                if (!opcoes.ContainsKey("continuo"))
                {
                    Relatar(args[0], passo(), pasta);
                    return 0;
                }
                // Cancelling the Ctrl-C event keeps the process alive and requests a stop on the
                // service record instead. The loop sees the request at its next check and returns
                // normally, which lets finally free the records.
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; Module1.PararMonitor((CAutoRun*)servico); };
                bool bEmissao = args[0] == "emissao";
                // Only emissao waits on a folder event; a nonzero result from CriarEvento is
                // raised as an exception before the loop starts.
                if (bEmissao && Module1.CriarEvento(emissao) != 0)
                    throw new Exception("não foi possível observar " + new string(emissao->sPastaMonitorada));
                Console.WriteLine("monitor " + args[0] + " em " + pasta + " (Ctrl-C encerra)");
                // Each iteration either waits for a folder event (emissao) or sleeps iIntervalo
                // milliseconds (the other kinds), then runs one pass.
                while (!Module1.ParadaSolicitada((CAutoRun*)servico))
                {
                    bool bEvento = true;
                    // AguardarEvento can set bEvento to false, and in that case no pass runs and
                    // the stop request is checked again.
                    if (bEmissao) Module1.AguardarEvento(emissao, &bEvento);
                    else Thread.Sleep(iIntervalo);
                    if (!bEvento)
                        continue;
                    int n = passo();
                    // Only passes that handled something are reported, so an idle loop prints
                    // nothing.
                    if (n > 0)
                        Relatar(args[0], n, pasta);
                    // The tick count is stamped through the emission view for every kind, because
                    // all kinds share the same block.
                    emissao->dwTickCount = Module1.GetTickCount();
                }
                return 0;
            }
            finally
            {
                Marshal.FreeHGlobal((IntPtr)raiz);
                Marshal.FreeHGlobal((IntPtr)diretorios);
                Marshal.FreeHGlobal((IntPtr)mestre);
                Marshal.FreeHGlobal((IntPtr)servico);
            }
        }

        /// <summary>
        /// Prints the count, then lists every file in controle, log and nfe. For emissao it also
        /// prints each .log file in full, with trailing whitespace trimmed.
        /// </summary>
        private static void Relatar(string monitor, int n, string pasta)
        {
            Console.WriteLine(monitor + ": " + n + " tratada(s)");
            foreach (string sub in new[] { "controle", "log", "nfe" })
                foreach (string arquivo in Directory.GetFiles(Path.Combine(pasta, sub)))
                    Console.WriteLine("  " + sub + "/" + Path.GetFileName(arquivo));
            foreach (string log in monitor == "emissao" ? Directory.GetFiles(Path.Combine(pasta, "log"), "*.log") : new string[0])
                Console.WriteLine("--- log/" + Path.GetFileName(log) + "\n" + File.ReadAllText(log).TrimEnd());
        }

        internal static int Portal(string[] argumentos)
        {
            var args = new List<string>();
            Opcoes(argumentos, args);
            string[] a = args.Count >= 2 ? args.GetRange(2, args.Count - 2).ToArray() : new string[0];
            string url = args.Count >= 2 ? args[0] : "";
            // Builds a client with a 30-second timeout, a single attempt, TLS 1.2 and empty proxy
            // settings; every action uses this same setup.
            T Cliente<T>() where T : CWSDL_SEFAZ, new() => new T
            {
                m_sURI = url, m_iTimeOut = 30000, m_iQuantidadeTentativas = 1, m_ProtocoloDeSeguranca = System.Net.SecurityProtocolType.Tls12,
                m_sProxyServer = "", m_sProxyServer_Usuario = "", m_sProxyServer_Senha = "", m_sProxyServer_Dominio = "",
            };
            switch (args.Count >= 2 ? args[1] : "")
            {
                // The when clauses check the argument count, and a mismatch falls through to the
                // usage text.
                case "login" when a.Length == 2:
                    using (var portal = Cliente<CWSDL_FENRIVIO>())
                    {
                        var saida = new nflwcf.FenriVio.DadosValidacaoSaida();
                        var r = portal.ValidaLogin(new nflwcf.FenriVio.DadosValidacaoEntrada { Usuario = a[0], Senha = a[1] }, ref saida);
                        // The FenriVio result is converted through its integer value to the
                        // WKPortal enum type, which is what ObterDescricaoResultado takes.
                        Console.WriteLine((int)r + " - " + Module1.ObterDescricaoResultado(null, (nflwcf.WKPortal.ResultadoGuardaNFe)(int)r));
                        return r == nflwcf.FenriVio.ResultadoGuardaNFe.Ok ? 0 : 1;
                    }
                case "guardar" when a.Length == 3:
                    using (var portal = Cliente<CWSDL_FENRIVIO>())
                    {
                        var r = portal.GuardaNFe(a[0], a[1], new nflwcf.FenriVio.DadosXmlNFe { Xml = File.ReadAllText(a[2]) });
                        Console.WriteLine((int)r + " - " + Module1.ObterDescricaoResultado(null, (nflwcf.WKPortal.ResultadoGuardaNFe)(int)r));
                        return r == nflwcf.FenriVio.ResultadoGuardaNFe.Ok ? 0 : 1;
                    }
                case "bloqueio" when a.Length == 1:
                    using (var faturamento = Cliente<CWSDL_WKPORTAL_Faturamento>())
                    {
                        var status = faturamento.GetStatusBloqueioNFe(new nflwcf.WKPortalFaturamento.ParametrosBloqueioNFe { Xml = File.ReadAllText(a[0]) });
                        // A null status prints "sem resposta" and, like a blocked emission, gives
                        // exit code 1.
                        Console.WriteLine(status == null ? "sem resposta" : (status.Bloqueado ? "emissão de NF-e bloqueada" : "emissão de NF-e liberada") + " " + status.Mensagem);
                        return status != null && !status.Bloqueado ? 0 : 1;
                    }
                case "utilizacao" when a.Length == 1:
                    using (var faturamento = Cliente<CWSDL_WKPORTAL_Faturamento>())
                    {
                        var r = faturamento.GuardaUtilizacaoNFe(new nflwcf.WKPortalFaturamento.DadosUtilizacaoNFe { Xml = File.ReadAllText(a[0]) });
                        // Prints the numeric result followed by its enum name.
                        Console.WriteLine((int)r + " - " + r);
                        return r == nflwcf.WKPortalFaturamento.ResultadoGuardaUtilizacaoNFe.Ok ? 0 : 1;
                    }
            }
            // Reached for an unknown action or a wrong argument count.
            Console.Error.WriteLine(Uso);
            return 2;
        }
    }
}
