/*
 * Runs each CServicoSEFAZ job (status, lot authorization and receipt query, consultation, number
 * voiding, cancellation, register lookup, distribution, events and CT-e calls) against
 * ServidorWebService.Servidor over HTTPS with a client certificate. It also runs the Module1 reply
 * readers on inline XML. Ambiente ties together the connection record, whose paths point at a
 * temporary folder, and the server, and it saves the ServicePointManager settings that the jobs
 * restore. Each test allocates a zeroed reply record in unmanaged memory, runs one or more jobs in
 * a set order and checks the record's fields, the request and reply files and their XML
 * signatures. Finally it frees the memory. The collection attribute keeps these tests from running
 * in parallel with others that change ServicePointManager's process-wide state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace NFeWebService.Tests
{
    /// <summary>
    /// The NF-e/CT-e web-service jobs (CServicoSEFAZ), each against the stand-in server started in-process
    /// on a free 127.0.0.1 port (https, client certificate required), then the retries and the reply parsers.
    /// </summary>
    [Collection("ServicePointManager")]
    public unsafe class WebServicesTests
    {
        /// <summary>
        /// The NF-e key that the server's protocol, consultation, download and event replies are
        /// expected to carry back. NFe() edits the sample so that its key matches this one.
        /// </summary>
        private const string ChaveNFe = "43261212345678000195550010000001231000001230";
        /// <summary>
        /// The CT-e key used for consultation and for the cancellation event, including the name of
        /// the event's proc file.
        /// </summary>
        private const string ChaveCTe = "43261212345678000195570010000000011000000018";
        /// <summary>
        /// The issuer CNPJ sent in requests; the voiding test also expects it inside the request
        /// Id.
        /// </summary>
        private const string CNPJ = "12345678000195";

        /// <summary>A server, the connection record on a temporary folder and a reply record in unmanaged memory.</summary>
        private sealed class Ambiente : IDisposable
        {
            /// <summary>
            /// Disposed last in Dispose, after the server has stopped.
            /// </summary>
            public readonly Dados Dados = new Dados();
            public readonly ServidorWebService.Servidor Servidor;

            /// <summary>
            /// bIniciar false leaves the server built but not started, so the retry test gets
            /// failing calls.
            /// </summary>
            public Ambiente(bool bIniciar = true)
            {
                // A callback that returns true for every certificate lets the client accept the
                // server's certificate from servidor.pfx.
                ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
                // These copies record the settings that the jobs restore after they run. The retry
                // test later checks that the callback is this same instance.
                RENLELIO.CVariaveisPublicasOriginais.RemoteCertificateValidationCallback = ServicePointManager.ServerCertificateValidationCallback;
                RENLELIO.CVariaveisPublicasOriginais.Expect100Continue = ServicePointManager.Expect100Continue;
                RENLELIO.CVariaveisPublicasOriginais.MaxServicePointIdleTime = ServicePointManager.MaxServicePointIdleTime;
                RENLELIO.CVariaveisPublicasOriginais.MaxServicePoints = ServicePointManager.MaxServicePoints;
                RENLELIO.CVariaveisPublicasOriginais.DefaultWebProxy = WebRequest.DefaultWebProxy;
                // The temp and XML paths both point at the test folder, so request and reply files
                // land where the tests search with Directory.GetFiles.
                Module1.CopiarTexto(Dados.Pasta, Dados.Conexao->m_szPathTemp, 300);
                Module1.CopiarTexto(Dados.Pasta, Dados.Conexao->m_szPathXML, 300);
                // The client certificate file is given by path; the server requires it.
                Module1.CopiarTexto(Dados.Certificado("cliente.pfx"), Dados.Conexao->m_szArquivoCertificado, 300);
                Servidor = new ServidorWebService.Servidor(0, new X509Certificate2(Dados.Certificado("servidor.pfx"), "1234"), true, null);
                if (bIniciar)
                    Servidor.Iniciar();
            }

            /// <summary>
            /// The URL is the server address followed by the service name. An empty sWsdl is the
            /// form the tests call static, and a .wsdl name is the form they run through the WSDL.
            /// cAmbiente defaults to 2; passing 1 gets a rejection from the server.
            /// </summary>
            public CNFE_WebService WebService(string sServico, string sWsdl = "", sbyte cAmbiente = 2) =>
                new CNFE_WebService(cAmbiente, 0, 0, "", sServico, Servidor.Endereco + sServico, sWsdl);

            /// <summary>
            /// The attempt count travels in ulTimeOut. In the retry test, 3 attempts must take at
            /// least 2000 ms and 2 attempts at least 1000 ms.
            /// </summary>
            public static tagREG_REG_WSDL_CFG_NFSNFEPS Cfg(uint iTentativas = 1) =>
                new tagREG_REG_WSDL_CFG_NFSNFEPS { sServicoSEFAZ = "1234", ulVersao = 20000, ulTimeOut = iTentativas, sCidadeUF = "", sCidade = "", sUF = "", sProxy = "" };

            /// <summary>
            /// Builds a new CServicoSEFAZ for each job, so no state carries over between calls
            /// except through the server and the folder.
            /// </summary>
            public CServicoSEFAZ Sefaz(string sServico, string sWsdl = "", sbyte cAmbiente = 2, uint iTentativas = 1) =>
                new CServicoSEFAZ(Dados.Conexao, WebService(sServico, sWsdl, cAmbiente), Cfg(iTentativas), 0);

            /// <summary>The sample NF-e with a valid key and two items, indented as editors save it.</summary>
            public string NFe()
            {
                // Overwrites the folder's nfe.xml, so later reads of that name in the same
                // Ambiente get this edited version.
                string arquivo = Path.Combine(Dados.Pasta, "nfe.xml");
                // Changing the last digit of the key and of cDV from 8 to 0 makes the Id match
                // ChaveNFe. The unedited sample is what the rejection test sends.
                XmlDocument nfe = Dados.Ler("nfe.xml", t => t.Replace("1000001238\"", "1000001230\"").Replace("<cDV>8<", "<cDV>0<"));
                var item = (XmlElement)nfe.GetElementsByTagName("det")[0];
                // The cloned item gets nItem 2. The edited-lot check in the authorization test
                // changes its xProd, which is the second one in the document.
                var segundo = (XmlElement)item.CloneNode(true);
                segundo.SetAttribute("nItem", "2");
                item.ParentNode.InsertAfter(segundo, item);
                // With PreserveWhitespace off, Save writes the document indented. The space test
                // then inserts its blank inside an xProd that stays on one line.
                nfe.PreserveWhitespace = false;
                nfe.Save(arquivo);
                return arquivo;
            }

            public void Dispose()
            {
                // The server stops before the folder is removed, so it holds no files when Dados
                // is disposed.
                Servidor.Parar();
                Dados.Dispose();
            }
        }

        private static T* Novo<T>() where T : unmanaged
        {
            // AllocHGlobal does not clear memory, so the record is set to default. Checks such as
            // cStat being 0 after a failed call rely on this. The caller frees the record with
            // FreeHGlobal.
            var p = (T*)Marshal.AllocHGlobal(sizeof(T));
            *p = default(T);
            return p;
        }

        /// <summary>
        /// Reads the record's null-terminated byte text up to its first zero.
        /// </summary>
        private static string S(sbyte* p) => new string(p);

        /// <summary>The file as stored (loaded with PreserveWhitespace) has signatures, and each verifies.</summary>
        private static bool Assinado(string arquivo)
        {
            // Whitespace is kept on load because the signed digests cover the file's exact layout;
            // an indented reload would fail verification.
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(arquivo);
            XmlNodeList assinaturas = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            foreach (XmlElement assinatura in assinaturas)
            {
                // A new SignedXml for each Signature element checks that signature against the
                // whole document.
                var signed = new SignedXml(doc);
                signed.LoadXml(assinatura);
                if (!signed.CheckSignature())
                    return false;
            }
            // A file with no signature counts as not signed.
            return assinaturas.Count > 0;
        }

        [Fact]
        public void StatusServicoNFeEstaticoGravaPedidoERetornoEPreencheORegistro()
        {
            using (var a = new Ambiente())
            {
                var r = Novo<tagREG_NFESTATUSSERVICONF_RET_NFSNFEPS>();
                // Ambiente 2 with the static form; the reply's version 3.10 is stored as the
                // number 310.
                a.Sefaz("NfeStatusServico2").StatusServicoNF(43, "3.10", r);
                Assert.Equal(107, r->cStat);
                Assert.Equal("Servico em Operacao", S(r->xMotivo));
                Assert.Equal(310, r->versao);
                Assert.Equal("43", S(r->cUF));
                Assert.Single(Directory.GetFiles(a.Dados.Pasta, "*-ped-sta.xml"));
                // The pattern *-sta.xml also matches the *-ped-sta.xml request, so 2 means one
                // request file plus one reply file.
                Assert.Equal(2, Directory.GetFiles(a.Dados.Pasta, "*-sta.xml").Length);
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void StatusServicoNFePeloWsdlEAmbienteDivergenteDaRejeicao()
        {
            using (var a = new Ambiente())
            {
                var r = Novo<tagREG_NFESTATUSSERVICONF_RET_NFSNFEPS>();
                // The same record is reused without clearing; the second call overwrites cStat and
                // xMotivo.
                a.Sefaz("NfeStatusServico2", "NfeStatusServico2.wsdl").StatusServicoNF(43, "3.10", r);
                Assert.Equal(107, r->cStat);
                // Ambiente 1 differs from the server's, and the reply is a rejection (252) rather
                // than an exception.
                a.Sefaz("NfeStatusServico2", "NfeStatusServico2.wsdl", cAmbiente: 1).StatusServicoNF(43, "3.10", r);
                Assert.Equal(252, r->cStat);
                Assert.StartsWith("Rejeicao: Ambiente", S(r->xMotivo));
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void AutorizacaoDoLoteERetornoPeloRecibo()
        {
            using (var a = new Ambiente())
            {
                var r = Novo<tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS>();
                // The lot id "7" names the sent file "7-env-lot.xml". With the sync flag false the
                // reply is 103 with a receipt number, while the tests passing true get 104
                // directly.
                a.Sefaz("NfeAutorizacao", "NfeAutorizacao.wsdl").AutorizarLote(43, "3.10", "7", false, new[] { a.NFe() }, r);
                Assert.Equal(103, r->Versionamento.req_ced_orgao_erro);
                // The lot record reuses fields under odd names: req_ced_orgao_erro holds the lot
                // status and xNomeTAGDescRespostaErroRecife holds the 15-character receipt number.
                string nRec = S(&r->Versionamento.xNomeTAGDescRespostaErroRecife);
                Assert.Equal(15, nRec.Length);
                string enviado = Path.Combine(a.Dados.Pasta, "7-env-lot.xml");
                // The lot file written before sending must carry a valid signature over the
                // indented NF-e.
                Assert.True(Assinado(enviado));

                *r = default(tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS);
                a.Sefaz("NfeRetAutorizacao", "NfeRetAutorizacao.wsdl").ConsultarRecibo(43, "3.10", nRec, r);
                Assert.Equal(104, r->Versionamento.req_ced_orgao_erro);
                Assert.Equal(nRec, S(&r->Versionamento.xNomeTAGDescRespostaErroRecife));
                // cOrgao holds the reply's verAplic, here the server's application string.
                Assert.Equal("ServidorWebService_1.0", S(&r->cOrgao));
                // itgna_ced_orgao_erro holds the note's protocol status, req_centro_custo its
                // protocol number and dfe_id.cTMPerio its key.
                Assert.Equal(100, r->Versionamento.itgna_ced_orgao_erro);
                Assert.NotEqual(0L, r->Versionamento.req_centro_custo);
                Assert.Equal(ChaveNFe, S(&r->dfe_id.cTMPerio));
                Assert.True(File.Exists(Path.Combine(a.Dados.Pasta, nRec + "-pro-rec.xml")));

                // The signed lot is reloaded byte for byte, so that only the two edits below
                // differ from what was signed.
                var alterado = new XmlDocument { PreserveWhitespace = true };
                alterado.Load(enviado);
                alterado.GetElementsByTagName("indSinc")[0].InnerText = "1";
                alterado.GetElementsByTagName("xProd")[1].InnerText = "PREGO";
                var cfg = Ambiente.Cfg();
                // The edited document goes to the authorization caller directly, not through
                // AutorizarLote. The server is expected to answer 297 in protNFe for content
                // changed after signing.
                XmlNode ret = new CChamaWebService_nfeAutorizacao310(Module1.CriarChamaWebServiceParam(*a.Dados.Conexao, a.WebService("NfeAutorizacao", "NfeAutorizacao.wsdl"), ref cfg, 2, 0))
                    .Executar("3.10", 43, alterado.DocumentElement);
                Assert.Equal("297", ret.SelectSingleNode("//*[local-name()='protNFe']//*[local-name()='cStat']").InnerText);
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void AutorizacaoRecusaCampoComEspacoEChaveInvalidaVoltaRejeitada()
        {
            using (var a = new Ambiente())
            {
                var r = Novo<tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS>();
                string arquivo = a.NFe();
                // A leading space inside xProd makes AutorizarLote throw before anything is sent.
                File.WriteAllText(arquivo, File.ReadAllText(arquivo).Replace("<xProd>PARAFUSO", "<xProd> PARAFUSO"));
                var ex = Assert.Throws<Exception>(() => a.Sefaz("NfeAutorizacao", "NfeAutorizacao.wsdl").AutorizarLote(43, "3.10", "8", true, new[] { arquivo }, r));
                Assert.StartsWith("Não incluir 'espaços'", ex.Message);

                // Saving the unedited sample brings back the key that NFe() corrects. The lot is
                // then accepted (104), but the note comes back as 502.
                Dados.Ler("nfe.xml").Save(arquivo);
                a.Sefaz("NfeAutorizacao", "NfeAutorizacao.wsdl").AutorizarLote(43, "3.10", "8", true, new[] { arquivo }, r);
                Assert.Equal(104, r->Versionamento.req_ced_orgao_erro);
                Assert.Equal(502, r->Versionamento.itgna_ced_orgao_erro);
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void ConsultaDaNFeAutorizadaTrazOProtocolo()
        {
            using (var a = new Ambiente())
            {
                var lote = Novo<tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS>();
                // The note must be authorized first; the consultation below finds it on the same
                // server instance.
                a.Sefaz("NfeAutorizacao", "NfeAutorizacao.wsdl").AutorizarLote(43, "3.10", "9", true, new[] { a.NFe() }, lote);
                var r = Novo<tagREG_NFECONSULTANF_RET_NFSNFEPS>();
                a.Sefaz("NfeConsulta2").ConsultarSituacaoNF(43, "3.10", ChaveNFe, r);
                Assert.Equal(100, r->cStat);
                Assert.Equal(ChaveNFe, S(r->chNFe));
                // The consultation returns the same protocol number that the lot reply put in
                // req_centro_custo.
                Assert.Equal(lote->Versionamento.req_centro_custo, r->protNFe.nProt);
                Assert.Equal(100, r->protNFe.cStat);
                Assert.NotEqual("", S(r->protNFe.digVal));
                Marshal.FreeHGlobal((IntPtr)r);
                Marshal.FreeHGlobal((IntPtr)lote);
            }
        }

        [Fact]
        public void InutilizacaoAssinadaPreencheOProtocolo()
        {
            using (var a = new Ambiente())
            {
                var r = Novo<tagREG_NFEINUTILIZACAO_RET_NFSNFEPS>();
                // The request Id is built from these arguments: "ID", UF 43, "26", the CNPJ, model
                // 55, series 1 padded to "001", and 200 and 210 padded to nine digits each.
                a.Sefaz("NfeInutilizacao2", "NfeInutilizacao2.wsdl").InutilizarNumeracao(43, "3.10", "26", CNPJ, "55", "1", "200", "210", "Numeracao pulada por falha", r);
                Assert.Equal(102, r->ul_codigoReposta);
                Assert.NotEqual(0L, r->ll_numeroRecibo);
                var pedido = new XmlDocument();
                // Exactly one voiding request file is expected in the folder; the first match is
                // read.
                pedido.Load(Directory.GetFiles(a.Dados.Pasta, "*-ped-inu.xml")[0]);
                Assert.Equal("ID4326" + CNPJ + "55" + "001" + "000000200" + "000000210", ((XmlElement)pedido.GetElementsByTagName("infInut")[0]).GetAttribute("Id"));
                Assert.True(Assinado(Directory.GetFiles(a.Dados.Pasta, "*-ped-inu.xml")[0]));
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void CancelamentoPeloNfeCancelamento2()
        {
            using (var a = new Ambiente())
            {
                var r = Novo<tagREG_NFECANCELAMENTO_RET_NFSNFEPS>();
                // Cancellation by protocol number through the older service; the reply version is
                // stored as 200.
                a.Sefaz("NfeCancelamento2").CancelarNF(43, ChaveNFe, "143260000000001", "Cancelamento por erro de digitacao", r);
                Assert.Equal(101, r->cStat);
                Assert.Equal(ChaveNFe, S(r->chNFe));
                Assert.NotEqual(0L, r->nProt);
                Assert.Equal(200, r->versao);
                Assert.True(Assinado(Directory.GetFiles(a.Dados.Pasta, "*-ped-can.xml")[0]));
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void ConsultaCadastroPreencheOsContribuintes()
        {
            using (var a = new Ambiente())
            {
                var r = Novo<tagREG_NFECONSULTACADASTRO_RET_NFSNFEPS>();
                // Room for 2 entries, passed as the capacity; this memory is not cleared.
                var cad = (tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS*)Marshal.AllocHGlobal(2 * sizeof(tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS));
                // The return value is the number of entries filled, here 1 for a single
                // contributor.
                Assert.Equal(1, a.Sefaz("CadConsultaCadastro2", "CadConsultaCadastro2.wsdl").ConsultarCadastro(43, "2.00", "RS", CNPJ, r, cad, 2));
                Assert.Equal(111, r->cStat);
                Assert.Equal(CNPJ, S(cad->CNPJ));
                Assert.Equal("RS", S(cad->UF));
                Marshal.FreeHGlobal((IntPtr)cad);
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void DistribuicaoDFeSemCabecalho()
        {
            using (var a = new Ambiente())
            {
                var r = Novo<tagREG_NFEDISTDFEINTERESSE_RET_NFSNFEPS>();
                // Distribution by CNPJ from NSU "0"; the reply file is saved with the
                // retDistDFeInt suffix.
                a.Sefaz("NFeDistribuicaoDFe", "NFeDistribuicaoDFe.wsdl").DistribuirDFe(43, CNPJ, "0", r);
                Assert.Equal(137, r->ul_codigoReposta);
                Assert.Equal(100, r->vs_versao);
                Assert.Single(Directory.GetFiles(a.Dados.Pasta, "*-retDistDFeInt.xml"));
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        /// <summary>
        /// Sends one event and checks its status, the event type on both the sent and the returned
        /// parts, and the key. Only for status 135 does it also check the protocol number and the
        /// signed proc and envelope files, both named after the event Id.
        /// </summary>
        private static void Evento(Ambiente a, string sMensagem, int cStat, int tpEvento)
        {
            var r = Novo<tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS>();
            a.Sefaz("RecepcaoEvento").EnviarEvento(43, sMensagem, r);
            Assert.Equal(cStat, r->retEvento.cStat);
            Assert.Equal(tpEvento, r->retEvento.tpEvento);
            Assert.Equal(tpEvento, r->evento.tpEvento);
            Assert.Equal(ChaveNFe, S(r->retEvento.chNFe));
            if (cStat == 135)
            {
                Assert.NotEqual(0L, r->retEvento.nProt);
                Assert.True(Assinado(Path.Combine(a.Dados.Pasta, S(r->evento.Id) + "-procEventoNFe.xml")));
                Assert.True(Assinado(Path.Combine(a.Dados.Pasta, S(r->evento.Id) + "-envEvento.xml")));
            }
            Marshal.FreeHGlobal((IntPtr)r);
        }

        [Fact]
        public void CartaDeCorrecaoRegistradaEDuplicadaRejeitada()
        {
            using (var a = new Ambiente())
            {
                // The event Id is "ID", the event type 110110, the key and the sequence "1"
                // written as "01".
                string m = Module1.MensagemCartaCorrecao(a.Dados.Conexao, "1", "ID110110" + ChaveNFe + "01", 43, 2, 1, CNPJ, ChaveNFe, "2026-12-14T10:00:00-03:00", "110110", "1", "Carta de Correcao", "Endereco <correto>", "1.00");
                Evento(a, m, 135, 110110);
                // Resending the same message is rejected with 573.
                Evento(a, m, 573, 110110);
                string proc = File.ReadAllText(Path.Combine(a.Dados.Pasta, "ID110110" + ChaveNFe + "01-procEventoNFe.xml"));
                // The proc file saved by the accepted send still shows 135 after the rejected
                // resend.
                Assert.Contains("<cStat>135</cStat>", proc);
            }
        }

        [Fact]
        public void EventoDeCancelamento()
        {
            using (var a = new Ambiente())
                Evento(a, Module1.MensagemEventoCancelamento(a.Dados.Conexao, "2", "ID110111" + ChaveNFe + "01", 43, 2, 1, CNPJ, ChaveNFe, "2026-12-14T10:00:00-03:00", "110111", "1", "Cancelamento", 143260000000001, "Erro de digitacao na nota", "1.00"), 135, 110111);
        }

        [Fact]
        public void ManifestacaoDoDestinatarioELoteRejeitado()
        {
            using (var a = new Ambiente())
            {
                // The author here is the other CNPJ, the same one used for the destinadas and
                // download queries.
                Evento(a, Module1.MensagemEvento(a.Dados.Conexao, "3", "ID210200" + ChaveNFe + "01", 91, 2, 1, "98765432000198", ChaveNFe, "2026-12-14T10:00:00-03:00", "210200", "1", "Confirmacao da Operacao", null, "1.00"), 135, 210200);
                var r = Novo<tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS>();
                // An empty lot id is not refused locally; the server rejects it with 215, and the
                // motive names idLote.
                a.Sefaz("RecepcaoEvento").EnviarEvento(43, Module1.MensagemEvento(a.Dados.Conexao, "", "ID210210" + ChaveNFe + "01", 91, 2, 1, "98765432000198", ChaveNFe, "2026-12-14T10:00:00-03:00", "210210", "1", "Ciencia da Operacao", null, "1.00"), r);
                Assert.Equal(215, r->retEvento.cStat);
                Assert.Contains("idLote", S(r->retEvento.xMotivo));
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void ConsultaDestinadasEDownloadGravamAsNotas()
        {
            using (var a = new Ambiente())
            {
                var lote = Novo<tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS>();
                // Authorizing first gives the server a note to list and download for the recipient
                // CNPJ.
                a.Sefaz("NfeAutorizacao", "NfeAutorizacao.wsdl").AutorizarLote(43, "3.10", "4", true, new[] { a.NFe() }, lote);
                var r = Novo<tagREG_NFEDISTDFEINTERESSE_RET_NFSNFEPS>();
                a.Sefaz("NfeConsultaDest").ConsultarNFeDestinadas(43, "98765432000198", "0", "0", 0, r);
                Assert.Equal(138, r->ul_codigoReposta);
                *r = default(tagREG_NFEDISTDFEINTERESSE_RET_NFSNFEPS);
                a.Sefaz("NfeDownloadNF").BaixarNFe(43, "98765432000198", ChaveNFe, r);
                Assert.Equal(139, r->ul_codigoReposta);
                var proc = new XmlDocument();
                // The download is saved as the key followed by -procNFe.xml.
                proc.Load(Path.Combine(a.Dados.Pasta, ChaveNFe + "-procNFe.xml"));
                Assert.Equal(ChaveNFe, proc.GetElementsByTagName("chNFe")[0].InnerText);
                Assert.True(Assinado(Path.Combine(a.Dados.Pasta, ChaveNFe + "-procNFe.xml")));
                Marshal.FreeHGlobal((IntPtr)r);
                Marshal.FreeHGlobal((IntPtr)lote);
            }
        }

        [Fact]
        public void StatusServicoCTeEstaticoEPeloWsdl()
        {
            using (var a = new Ambiente())
            {
                var r = Novo<tagREG_CTESTATUSSERVICOCT_RET_NFSNFEPS>();
                // The static and WSDL forms must give the same 107; the record is cleared between
                // them.
                a.Sefaz("CteStatusServico").StatusServicoCT(43, "2.00", r);
                Assert.Equal(107, r->ul_codigoReposta);
                *r = default(tagREG_CTESTATUSSERVICOCT_RET_NFSNFEPS);
                a.Sefaz("CteStatusServico", "CteStatusServico.wsdl").StatusServicoCT(43, "2.00", r);
                Assert.Equal(107, r->ul_codigoReposta);
                Assert.Equal("Servico em Operacao", S(r->msg_mensagemResposta));
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void ConsultaECancelamentoDoCTe()
        {
            using (var a = new Ambiente())
            {
                var r = Novo<tagREG_CTECONSULTACT_RET_NFSNFEPS>();
                a.Sefaz("CteConsulta").ConsultarSituacaoCT(43, "2.00", ChaveCTe, r);
                Assert.Equal(100, r->cStat);
                Assert.Equal(ChaveCTe, S(r->protCTe.chCTe));
                // The protocol from this consultation is the one the cancellation event below must
                // send.
                long nProt = r->protCTe.nProt;
                Assert.NotEqual(0L, nProt);

                var ev = Novo<tagREG_EVENTOCT_PROCEVENTOCTE_NFSNFEPS>();
                a.Sefaz("CteRecepcaoEvento").CancelarCTe(43, "2.00", ChaveCTe, CNPJ, nProt.ToString(), "Erro de digitacao no conhecimento", ev);
                Assert.Equal(135, ev->rregretEvento.ul_cStat);
                Assert.Equal(110111, ev->eventoCTe.ul_tpEvento);
                Assert.Equal(ChaveCTe, S(ev->rregretEvento.em_ChaveCTe));
                Assert.Equal(nProt.ToString(), S(ev->eventoCTe.msg_nProt));
                Assert.True(Assinado(Path.Combine(a.Dados.Pasta, "ID110111" + ChaveCTe + "01-procEventoCTe.xml")));

                // Consulting again after the cancellation returns 101, so this order of calls
                // matters.
                a.Sefaz("CteConsulta", "CteConsulta.wsdl").ConsultarSituacaoCT(43, "2.00", ChaveCTe, r);
                Assert.Equal(101, r->cStat);
                Marshal.FreeHGlobal((IntPtr)ev);
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void HorarioDeBrasiliaEConvertidoAntesDoMenos3()
        {
            // The offset must be -03:00 and the instant within one minute of now. A local time
            // labelled -03:00 without conversion would miss by the gap between the machine's zone
            // and -03:00.
            var brasilia = DateTimeOffset.Parse(Module1.GetDataHoraAtual(true, true), System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal(TimeSpan.FromHours(-3), brasilia.Offset);
            Assert.InRange((brasilia - DateTimeOffset.UtcNow).Duration(), TimeSpan.Zero, TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void ComOServidorParadoAsTentativasTerminamNaExcecaoERestauramAsConfiguracoes()
        {
            // Nothing answers at the server address, so every attempt fails.
            using (var a = new Ambiente(bIniciar: false))
            {
                var r = Novo<tagREG_NFESTATUSSERVICONF_RET_NFSNFEPS>();
                var relogio = Stopwatch.StartNew();
                // Three attempts must take at least 2000 ms. The 20000 ms upper bound catches a
                // hang.
                Assert.ThrowsAny<Exception>(() => a.Sefaz("NfeStatusServico2", "", iTentativas: 3).StatusServicoNF(43, "3.10", r));
                Assert.InRange(relogio.ElapsedMilliseconds, 2000, 20000);
                // The record stays zeroed because no reply was read.
                Assert.Equal(0, r->cStat);

                relogio.Restart();
                var ev = Novo<tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS>();
                string m = Module1.MensagemEvento(a.Dados.Conexao, "5", "ID210210" + ChaveNFe + "01", 91, 2, 1, CNPJ, ChaveNFe, "2026-12-14T10:00:00-03:00", "210210", "1", "Ciencia da Operacao", null, "1.00");
                Assert.ThrowsAny<Exception>(() => a.Sefaz("RecepcaoEvento", iTentativas: 2).EnviarEvento(43, m, ev));
                Assert.InRange(relogio.ElapsedMilliseconds, 1000, 20000);
                // After the failed attempts the job puts back the callback saved in Ambiente's
                // constructor.
                Assert.Same(RENLELIO.CVariaveisPublicasOriginais.RemoteCertificateValidationCallback, ServicePointManager.ServerCertificateValidationCallback);

                relogio.Restart();
                var can = Novo<tagREG_NFECANCELAMENTO_RET_NFSNFEPS>();
                Assert.ThrowsAny<Exception>(() => a.Sefaz("NfeCancelamento2", iTentativas: 3).CancelarNF(43, ChaveNFe, "143260000000001", "Erro de digitacao na nota", can));
                Assert.InRange(relogio.ElapsedMilliseconds, 2000, 20000);
                Marshal.FreeHGlobal((IntPtr)can);
                Marshal.FreeHGlobal((IntPtr)ev);
                Marshal.FreeHGlobal((IntPtr)r);
            }
        }

        [Fact]
        public void LeitoresDeRetornoMapeiamOsCamposEAnotamOErroNoRegistro()
        {
            using (var a = new Dados())
            {
                const string ns = "xmlns='http://www.portalfiscal.inf.br/nfe'";
                var reci = new XmlDocument();
                reci.LoadXml("<retConsReciNFe " + ns + " versao='3.10'><tpAmb>2</tpAmb><verAplic>SP_1</verAplic><nRec>351000000000009</nRec><cStat>104</cStat><xMotivo>Lote processado</xMotivo><cUF>35</cUF>" +
                    "<protNFe versao='3.10'><infProt><tpAmb>2</tpAmb><verAplic>SP_2</verAplic><chNFe>" + ChaveNFe + "</chNFe><dhRecbto>2026-12-14T10:00:00</dhRecbto><nProt>135000000000001</nProt><digVal>abc=</digVal><cStat>100</cStat><xMotivo>Autorizado</xMotivo></infProt></protNFe></retConsReciNFe>");
                var lote = Novo<tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS>();
                // The reader maps the reply as follows: verAplic to cOrgao, nRec to the receipt
                // field, cStat to req_ced_orgao_erro and cUF to xDescMsgErroRecife. The protocol's
                // nProt goes to req_centro_custo, digVal to dfe_id.cDigito1 and the protocol
                // xMotivo to dfe_id.cDigito2.
                Module1.LerRetConsReciNFe(a.Conexao, reci, reci.DocumentElement, lote);
                Assert.Equal("SP_1", S(&lote->cOrgao));
                Assert.Equal("351000000000009", S(&lote->Versionamento.xNomeTAGDescRespostaErroRecife));
                Assert.Equal(104, lote->Versionamento.req_ced_orgao_erro);
                Assert.Equal("35", S(&lote->Versionamento.xDescMsgErroRecife));
                Assert.Equal(135000000000001L, lote->Versionamento.req_centro_custo);
                Assert.Equal("abc=", S(&lote->dfe_id.cDigito1));
                Assert.Equal("Autorizado", S(&lote->dfe_id.cDigito2));
                // Replies at versions 2.00 and 4.00 are read too; the reused record gets the new
                // verAplic and receipt each time.
                foreach (string v in new[] { "2.00", "4.00" })
                {
                    reci.LoadXml("<retConsReciNFe " + ns + " versao='" + v + "'><tpAmb>2</tpAmb><verAplic>RS_" + v + "</verAplic><nRec>431000000000007</nRec><cStat>104</cStat></retConsReciNFe>");
                    Module1.LerRetConsReciNFe(a.Conexao, reci, reci.DocumentElement, lote);
                    Assert.Equal("RS_" + v, S(&lote->cOrgao));
                    Assert.Equal("431000000000007", S(&lote->Versionamento.xNomeTAGDescRespostaErroRecife));
                }

                var cad = new XmlDocument();
                cad.LoadXml("<retConsCad " + ns + " versao='2.00'><infCons><verAplic>RS_1</verAplic><cStat>112</cStat><xMotivo>Varias</xMotivo><UF>RS</UF><dhCons>2026-12-14T10:00:00</dhCons>" +
                    "<infCad><IE>1</IE><CNPJ>1</CNPJ><UF>RS</UF><cSit>1</cSit><xNome>A</xNome><ender><xLgr>RUA A</xLgr><xMun>PORTO ALEGRE</xMun><CEP>90000000</CEP></ender></infCad><infCad><IE>2</IE></infCad><infCad><IE>3</IE></infCad></infCons></retConsCad>");
                var rc = Novo<tagREG_NFECONSULTACADASTRO_RET_NFSNFEPS>();
                var infCad = (tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS*)Marshal.AllocHGlobal(2 * sizeof(tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS));
                // Three infCad entries against a capacity of 2 give a return of 2; the third is
                // not written.
                Assert.Equal(2, Module1.LerRetConsCad(a.Conexao, cad, cad.DocumentElement, rc, infCad, 2));
                Assert.Equal(112, rc->cStat);
                Assert.Equal("2026-12-14T10:00:00", S(rc->dhCons));
                Assert.Equal("RUA A", S(infCad[0].xLgr));
                Assert.Equal("90000000", S(infCad[0].CEP));
                // Entries with only an IE are still read.
                Assert.Equal("2", S(infCad[1].IE));

                var sit = new XmlDocument();
                var rs = Novo<tagREG_NFECONSULTANF_RET_NFSNFEPS>();
                sit.LoadXml("<retConsSitNFe " + ns + " versao='3.10'><cStat>x</cStat></retConsSitNFe>");
                // A non-numeric cStat leaves cStat at 0 and puts a message in m_pOpRetBase,
                // without throwing.
                Module1.LerRetConsSitNFe(a.Conexao, sit, sit.DocumentElement, rs);
                Assert.Equal(0, rs->cStat);
                Assert.NotEqual("", S(rs->m_pOpRetBase.sMensagem));
                sit.LoadXml("<outro " + ns + " versao='3.10'><cStat>100</cStat></outro>");
                // An unknown root stores the unidentified-schema message in the record instead of
                // throwing, unlike ValidarXML.
                Module1.LerRetConsSitNFe(a.Conexao, sit, sit.DocumentElement, rs);
                Assert.Equal("não foi possível identificar o Schema e a versão", S(rs->m_pOpRetBase.sMensagem));
                Assert.Equal(0, rs->cStat);
                Marshal.FreeHGlobal((IntPtr)rs);
                Marshal.FreeHGlobal((IntPtr)infCad);
                Marshal.FreeHGlobal((IntPtr)rc);
                Marshal.FreeHGlobal((IntPtr)lote);
            }
        }
    }
}
