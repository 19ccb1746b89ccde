/*
 * Runs the NF-e monitor's jobs end to end on a temporary base folder. Base builds the unmanaged
 * records the monitor reads (root folders, NF-e folders, master record and one service record),
 * copies the sample configuration, and creates the watched, control, log and NF-e folders.
 * Autorizada starts two local servers, emits the sample request and keeps only the marker of the
 * job under test, so distribution, printing and storage each start from an authorized nfeProc.
 * Later tests check the request scan and its logs, the web-service settings read from wsdl.dat,
 * and the wait that wakes on a new file in the watched folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml;
using Xunit;

namespace NFeWebService.Tests
{
    /// <summary>
    /// The NF-e monitors (CMonitorNFe over the monitors' own members) on a temporary base folder laid out
    /// as the example's (dados/monitor), against the stand-in server in-process (tax authority with client
    /// certificate; portal without), then the scan, log, print-rule and watch rules they rest on.
    /// </summary>
    [Collection("ServicePointManager")]
    public unsafe class MonitoresTests
    {
        /// <summary>
        /// The access key of the sample request, which the authorized output file is named after.
        /// </summary>
        private const string Chave = "43261212345678000195550010000001231000001230";

        /// <summary>
        /// Owns everything a test touches: the Dados folder and connection, every unmanaged block
        /// from Novo, and the servers once started.
        /// </summary>
        private sealed class Base : IDisposable
        {
            public readonly Dados Dados = new Dados();
            public readonly CMonitorNFe Monitor;
            public readonly byte* Servico;
            private readonly List<IntPtr> m_Memoria = new List<IntPtr>();
            public ServidorWebService.Servidor Sefaz, Portal;

            public Base()
            {
                ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
                RENLELIO.CVariaveisPublicasOriginais.RemoteCertificateValidationCallback = ServicePointManager.ServerCertificateValidationCallback;
                // The host's start-up values, which each portal call restores (an idle time of 0 disposes the connection under Mono).
                RENLELIO.CVariaveisPublicasOriginais.MaxServicePointIdleTime = 100000;
                RENLELIO.CVariaveisPublicasOriginais.Expect100Continue = true;
                // The sample monitor files, including wsdl.dat, are copied into the base folder,
                // and the four working folders are created under it.
                foreach (string arquivo in Directory.GetFiles(Dados.Arquivo("monitor")))
                    File.Copy(arquivo, P(Path.GetFileName(arquivo)));
                foreach (string sub in new[] { "solicitacoes", "controle", "log", "nfe" })
                    Directory.CreateDirectory(P(sub));
                // The connection's temporary path is the base folder, which is where a transmitted
                // batch file would appear.
                Module1.CopiarTexto(Dados.Pasta, Dados.Conexao->m_szPathTemp, 300);
                Module1.CopiarTexto(Dados.Certificado("cliente.pfx"), Dados.Conexao->m_szArquivoCertificado, 300);
                // Each block comes zeroed from Novo, and strings are written at fixed offsets into
                // the raw root-folder, NF-e-folder and master records, so these offsets must match
                // those records' layout.
                byte* raiz = Novo(2700), dir = Novo(2700), mestre = Novo(3101);
                Servico = Novo(sizeof(CEmissaoNFeServico));
                Module1.CopiarTexto(Dados.Pasta, (sbyte*)raiz, 300);
                Module1.CopiarTexto(P("nfe"), (sbyte*)(dir + 1200), 300);
                Module1.CopiarTexto("127.0.0.1", (sbyte*)(mestre + 1900), 300);
                Module1.CopiarTexto("nfe@localhost", (sbyte*)(mestre + 2800), 300);
                // The watched, control and log folders are written into the single service block
                // through its emission view.
                var c = (CEmissaoNFeServico*)Servico;
                Module1.CopiarTexto(P("solicitacoes"), c->sPastaMonitorada, 300);
                Module1.CopiarTexto(P("controle"), c->sPastaControle, 300);
                Module1.CopiarTexto(P("log"), c->sPastaLog, 300);
                // The monitor gets pointers to these blocks, not copies, so the blocks stay
                // allocated until Dispose.
                Monitor = new CMonitorNFe
                {
                    m_pRegDiretoriosRaiz = (tagREG_RAIZ_DIRETORIOS_NFSNFEPS*)raiz, m_pRegDiretoriosNFe = (tagREG_NFE_DIRETORIOS_NFSNFEPS*)dir,
                    m_pConexao = Dados.Conexao, m_pRegMestreNFe = (tagREG_NFE_MESTRE_NFSNFEPS*)mestre, m_sSenhaCertificado = "1234",
                    m_sUsuarioPortal = "empresa", m_sSenhaPortal = "segredo",
                };
            }

            /// <summary>
            /// AllocHGlobal doesn't clear memory, so every byte is zeroed, and each block is
            /// recorded so that Dispose can free it.
            /// </summary>
            public byte* Novo(int n)
            {
                var p = (byte*)Marshal.AllocHGlobal(n);
                m_Memoria.Add((IntPtr)p);
                for (int i = 0; i < n; i++) p[i] = 0;
                return p;
            }

            /// <summary>
            /// Joins any parts under the base folder, so P("nfe", "x") is Pasta/nfe/x.
            /// </summary>
            public string P(params string[] partes) => Path.Combine(new[] { Dados.Pasta }.Concat(partes).ToArray());

            /// <summary>
            /// The one service block seen as an emission record; tests also cast the same block to
            /// the distribution, printing and storage records.
            /// </summary>
            public CEmissaoNFeServico* Emissao => (CEmissaoNFeServico*)Servico;

            /// <summary>
            /// Faturamento and Portal are two paths on the same portal server, which knows one user
            /// matching the monitor's portal credentials.
            /// </summary>
            public void Servidores()
            {
                var cert = new X509Certificate2(Dados.Certificado("servidor.pfx"), "1234");
                Sefaz = new ServidorWebService.Servidor(0, cert, true, null);
                Portal = new ServidorWebService.Servidor(0, cert, false, null);
                Portal.UsuariosPortal["empresa"] = "segredo";
                Sefaz.Iniciar();
                Portal.Iniciar();
                Monitor.m_sEnderecoSefaz = Sefaz.Endereco;
                Monitor.m_sEnderecoFaturamento = Portal.Endereco + "Faturamento";
                Monitor.m_sEnderecoPortal = Portal.Endereco + "Portal";
            }

            /// <summary>The example's request, changed by mudar, in the watched folder.</summary>
            public void Solicitacao(string sNome, Func<string, string> mudar = null)
            {
                string texto = File.ReadAllText(Dados.Arquivo(Path.Combine("monitor", "solicitacoes", "RVINFe_000200.xml")));
                File.WriteAllText(P("solicitacoes", sNome), mudar == null ? texto : mudar(texto));
            }

            public void Dispose()
            {
                // The servers are null when a test never called Servidores. They stop before the
                // memory is freed, and Dados, which holds the connection the monitor points to, is
                // released last.
                Sefaz?.Parar();
                Portal?.Parar();
                foreach (IntPtr p in m_Memoria)
                    Marshal.FreeHGlobal(p);
                Dados.Dispose();
            }
        }

        /// <summary>An authorized NF-e in the NF-e folder, as the emission monitor leaves it, and the marker of one job.</summary>
        private static string Autorizada(Base b, string sMarcador, Func<string, string> mudar = null)
        {
            b.Servidores();
            b.Portal.FaturamentoLiberado = true;
            b.Solicitacao("RVINFe_000200.xml", mudar);
            // Emission must return 1. With sMarcador null, all three markers are deleted;
            // otherwise only the named marker stays, for the job under test.
            Assert.Equal(1, b.Monitor.ExecutarEmissao(b.Emissao));
            foreach (string m in new[] { "distribuir.dat", "imprimir.dat", "armazenar.dat" }.Where(m => m != sMarcador))
                File.Delete(b.P("nfe", m));
            return b.P("nfe", Chave + "-procNFe.xml");
        }

        [Fact]
        public void EmissaoAssinaValidaTransmiteEGravaANFeAutorizada()
        {
            using (var b = new Base())
            {
                string proc = Autorizada(b, null);
                var doc = new XmlDocument();
                doc.Load(proc);
                Assert.Equal("nfeProc", doc.DocumentElement.LocalName);
                Assert.Equal("100", doc.GetElementsByTagName("cStat")[0].InnerText);
                Assert.Equal(1, doc.GetElementsByTagName("Signature").Count);
                // The request log now sits in the NF-e folder and records both returns in order,
                // while the request, control and log folders end empty.
                var log = new XmlDocument();
                log.Load(b.P("nfe", "RVINFe_000200.xml"));
                Assert.Equal(new[] { "retEnviNFe", "retConsReciNFe" }, log.GetElementsByTagName("RetornosSefaz")[0].ChildNodes.OfType<XmlElement>().Select(e => e.LocalName));
                Assert.NotNull(log.DocumentElement["ControleDuplicidadeEmProcessamento"]);
                Assert.Empty(Directory.GetFiles(b.P("controle")));
                Assert.Empty(Directory.GetFiles(b.P("solicitacoes")));
                Assert.Empty(Directory.GetFiles(b.P("log")));
            }
        }

        [Fact]
        public void EmissaoBloqueadaPeloFaturamentoVaiParaOLogSemTransmitir()
        {
            using (var b = new Base())
            {
                // FaturamentoLiberado is left unset here, and the portal's answer blocks the
                // emission.
                b.Servidores();
                b.Solicitacao("RVINFe_000200.xml");
                b.Monitor.ExecutarEmissao(b.Emissao);
                Assert.Equal("Erro na emissão da NF-e\n\nEmissão de NF-e bloqueada pelo Portal: Bloqueado\n", File.ReadAllText(b.P("log", "RVINFe_Ctrl_000200.xml.log")).Replace("\r\n", "\n"));
                // The control file goes to the log folder with its log, nothing reaches the NF-e
                // folder, and no batch file is written to the temporary folder.
                Assert.True(File.Exists(b.P("log", "RVINFe_Ctrl_000200.xml")));
                Assert.Empty(Directory.GetFiles(b.P("nfe")));
                Assert.Empty(Directory.GetFiles(b.Dados.Pasta, "*-env-lot.xml"));
            }
        }

        [Fact]
        public void DistribuicaoEnviaANFeAoDestinatarioUmaVez()
        {
            using (var b = new Base())
            {
                string proc = Autorizada(b, "distribuir.dat");
                string caixa = b.P("caixa");
                int porta;
                // Binding to port 0 lets the system pick a free loopback port, which is read and
                // then released for the SMTP process.
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                porta = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                *(ushort*)((byte*)b.Monitor.m_pRegMestreNFe + 690) = (ushort)porta;
                // The Mailbox handler of aiosmtpd stores each message it receives as a file under
                // the given folder.
                using (var smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + porta + " -c aiosmtpd.handlers.Mailbox " + caixa) { UseShellExecute = false }))
                {
                    try
                    {
                        // The folder appearing is taken as the mail server being up, with a
                        // further half-second pause before sending.
                        for (int i = 0; i < 100 && !Directory.Exists(caixa); i++)
                            Thread.Sleep(100);
                        Thread.Sleep(500);
                        var c = (CDistribuicaoNFeServico*)b.Servico;
                        // The first run sends the NF-e and removes the marker. After the marker is
                        // created again, a second run sends nothing, so the NF-e goes to the
                        // recipient only once.
                        Assert.Equal(1, b.Monitor.ExecutarDistribuicao(c));
                        Assert.False(File.Exists(b.P("nfe", "distribuir.dat")));
                        Module1.CreateDistributeRequest((CNFeWKBase*)c, b.Monitor.m_pRegDiretoriosNFe);
                        Assert.Equal(0, b.Monitor.ExecutarDistribuicao(c));
                    }
                    finally { smtp.Kill(); }
                }
                // The mailbox keeps new messages in its "new" subfolder, and Single confirms that
                // only one arrived.
                string mensagem = File.ReadAllText(Directory.GetFiles(Path.Combine(caixa, "new")).Single());
                Assert.Contains("To: cliente@localhost", mensagem);
                Assert.Contains("From: nfe@localhost", mensagem);
                Assert.Contains(Chave + "-procNFe.xml", mensagem);
                Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), File.ReadAllText(proc + ".email.log"));
            }
        }

        [Fact]
        public void ImpressaoAplicaARegraQueCasaEPadraoSemRegra()
        {
            using (var b = new Base())
            {
                string proc = Autorizada(b, "imprimir.dat");
                // A second nfeProc with tpNF 0 instead of 1 matches no print rule, while the
                // authorized one matches a rule.
                File.WriteAllText(b.P("nfe", "outra-procNFe.xml"), File.ReadAllText(proc).Replace("<tpNF>1<", "<tpNF>0<"));
                Assert.Equal(2, b.Monitor.ExecutarImpressao((CImpressaoNFeServico*)b.Servico));
                string danfe = File.ReadAllText(proc + ".danfe.txt");
                Assert.StartsWith("DANFE (substituto", danfe);
                Assert.Contains("Impressora: Expedicao  Cópias: 2  Bandeja: 1  Leiaute: DANFE retrato  Tipo de arquivo: 0", danfe);
                // The access key appears twice in the text output, matching the rule's two copies.
                Assert.Equal(2, danfe.Split(new[] { "Chave de acesso: " + Chave }, StringSplitOptions.None).Length - 1);
                Assert.Contains("Impressora: (padrão)  Cópias: 1", File.ReadAllText(b.P("nfe", "outra-procNFe.xml.danfe.txt")));
                Assert.Contains("nenhuma regra", File.ReadAllText(b.P("nfe", "outra-procNFe.xml.danfe.log")));
                Assert.False(File.Exists(b.P("nfe", "imprimir.dat")));
            }
        }

        [Fact]
        public void ArmazenamentoRegistraARecusaEGuardaNoPortal()
        {
            using (var b = new Base())
            {
                string proc = Autorizada(b, "armazenar.dat");
                var c = (CWKPortalArmazenamento*)b.Servico;
                b.Monitor.m_sSenhaPortal = "errada";
                // With the wrong portal password nothing is stored, and the refusal with code 2
                // ends the error log.
                Assert.Equal(0, b.Monitor.ExecutarArmazenamento(c));
                Assert.EndsWith(" 2 - Login inválido\r\n", File.ReadAllText(proc + ".portal.erro.log"));
                Module1.CreateStoreRequest((CNFeWKBase*)c, b.Monitor.m_pRegDiretoriosNFe);    // a later NF-e asks again

                // With the right password, the same job stores the NF-e, and the log ends with
                // code 1.
                b.Monitor.m_sSenhaPortal = "segredo";
                Assert.Equal(1, b.Monitor.ExecutarArmazenamento(c));
                Assert.EndsWith(" 1 - Ok\r\n", File.ReadAllText(proc + ".portal.log"));
                Assert.False(File.Exists(b.P("nfe", "armazenar.dat")));
            }
        }

        [Fact]
        public void VarreduraDuplicidadeCampoComEspacoEEsquema()
        {
            using (var b = new Base())
            {
                // A control file already present for 300 makes its request a duplicate.
                File.WriteAllText(b.P("controle", "RVINFe_Ctrl_000300.xml"), "<x/>");
                b.Solicitacao("RVINFe_000300.xml");
                // Each request breaks one rule: 301 has a renamed tag, 302 a trailing space in a
                // text field, and 303 a missing element caught by schema validation. Request 304
                // lacks the same element but has Validar set to 0, so it is signed and lands in
                // the NF-e folder. TransmitirLote is 0 in the last three, and no server is
                // started.
                b.Solicitacao("RVINFe_000301.xml", t => t.Replace("idLote>", "idLot>"));
                b.Solicitacao("RVINFe_000302.xml", t => t.Replace("<TransmitirLote>1", "<TransmitirLote>0").Replace("<xProd>PARAFUSO", "<xProd>PARAFUSO "));
                b.Solicitacao("RVINFe_000303.xml", t => t.Replace("<TransmitirLote>1", "<TransmitirLote>0").Replace("<mod>55</mod>", ""));
                b.Solicitacao("RVINFe_000304.xml", t => t.Replace("<TransmitirLote>1", "<TransmitirLote>0").Replace("<Validar>1", "<Validar>0").Replace("<mod>55</mod>", ""));
                b.Monitor.ExecutarEmissao(b.Emissao);
                string Log(string n) => File.ReadAllText(b.P("log", n + ".log")).Replace("\r\n", "\n");
                // Failures found in the request itself are logged under the request's name, and
                // later ones under the control file's name.
                Assert.Equal("Duplicidade de Solicitação de NF-e\n\nNF-e já está em processamento.\n", Log("RVINFe_000300.xml"));
                Assert.StartsWith("Solicitação de NF-e inválida\n\n", Log("RVINFe_000301.xml"));
                Assert.Contains("Não incluir 'espaços' no início ou no final de campos numéricos e alfanuméricos:\n<xProd>PARAFUSO </xProd>", Log("RVINFe_Ctrl_000302.xml"));
                Assert.Contains("ERROR Linha:", Log("RVINFe_Ctrl_000303.xml"));
                Assert.True(File.Exists(b.P("nfe", "RVINFe_000304.xml")));
                // Exactly one closing Signature tag, so the stored file is signed once.
                Assert.Equal(1, File.ReadAllText(b.P("nfe", "RVINFe_000304.xml")).Split(new[] { "</Signature>" }, StringSplitOptions.None).Length - 1);

                // The same request failing again: the earlier one and its log are kept as .ant.1.
                b.Solicitacao("RVINFe_000302.xml", t => t.Replace("<xProd>PARAFUSO", "<xProd> PARAFUSO"));
                b.Monitor.ExecutarEmissao(b.Emissao);
                Assert.Contains("<xProd> PARAFUSO</xProd>", Log("RVINFe_Ctrl_000302.xml"));
                Assert.Contains("<xProd>PARAFUSO </xProd>", File.ReadAllText(b.P("log", "RVINFe_Ctrl_000302.xml.ant.1.log")));

                // A monitor asked to stop leaves new requests where they are (its record is never freed,
                // so that no later record gets the address of a stopped monitor).
                b.Solicitacao("RVINFe_000305.xml");
                // Copies the emission record into a new block and stops only the copy, so the
                // block shared with Base stays usable.
                var parado = (CEmissaoNFeServico*)Marshal.AllocHGlobal(sizeof(CEmissaoNFeServico));
                *parado = *b.Emissao;
                Module1.PararMonitor((CAutoRun*)parado);
                // The stopped copy processes nothing, and the new request stays in the watched
                // folder.
                Assert.Equal(0, b.Monitor.ExecutarEmissao(parado));
                Assert.True(File.Exists(b.P("solicitacoes", "RVINFe_000305.xml")));
            }
        }

        [Fact]
        public void ConfiguracaoDoWsdlDatEPadroesSemEle()
        {
            using (var b = new Base())
            {
                byte* p = b.Servico;
                // Fills the web-service settings in the service block from the base folder's
                // wsdl.dat, and the assertion reads them back at fixed offsets of the block.
                Module1.LoadWebServiceSettings((CNFeWKBase*)p, b.Monitor.m_pRegDiretoriosRaiz);
                Assert.Equal(new[] { 30000, 1, 1, 0, 1, 1 }, new[] { *(int*)(p + 68), *(int*)(p + 72), p[76], p[77], p[78], p[79] });
                // With the file gone, loading again replaces the sample's values with the ones
                // used when there is no wsdl.dat.
                File.Delete(b.P("wsdl.dat"));
                Module1.LoadWebServiceSettings((CNFeWKBase*)p, b.Monitor.m_pRegDiretoriosRaiz);
                Assert.Equal(new[] { 60000, 5, 1, 1, 0, 1 }, new[] { *(int*)(p + 68), *(int*)(p + 72), p[76], p[77], p[78], p[79] });
            }
        }

        [Fact]
        public void EsperaDaPastaAcordaComNovoArquivo()
        {
            using (var b = new Base())
            {
                // Zero is the success result the test expects when the wait event is created.
                Assert.Equal(0, Module1.CriarEvento(b.Emissao));
                bool bEvento = false;
                b.Emissao->dwTickCount = Module1.GetTickCount();
                // With the watched folder still empty, one wait returns without setting the flag.
                Module1.AguardarEvento(b.Emissao, &bEvento);
                Assert.False(bEvento);
                b.Solicitacao("RVINFe_000400.xml");
                // Up to 20 further waits give the new file time to wake the wait and set the flag.
                for (int i = 0; i < 20 && !bEvento; i++)
                    Module1.AguardarEvento(b.Emissao, &bEvento);
                Assert.True(bEvento);
            }
        }
    }
}
