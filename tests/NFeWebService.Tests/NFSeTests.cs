/*
 * Exercises the NFS-e connection code end to end: each test starts a local web server, loads a
 * client certificate, creates a connection for one provider family and drives the control-file
 * steps. The steps write their results back into the control file, which the test then reads.
 * Rodar is the usual path: it writes an example RPS file, creates its control file and processes
 * it. Other tests call the reply rewriters and tax-ID readers directly, passing a null connection,
 * and compare the returned text. The xUnit collection attribute keeps these tests from running in
 * parallel with others in the same "ServicePointManager" collection.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Xunit;

namespace NFeWebService.Tests
{
    /// <summary>The NFS-e jobs per provider family against the stand-in server, the reply rewriters and the control-file rules.</summary>
    [Collection("ServicePointManager")]
    public unsafe class NFSeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own server. It is
        /// started in the constructor and stopped in Dispose, and its Endereco is the base of every
        /// service URL below.
        /// </summary>
        private readonly ServidorWebService.Servidor m_Servidor = new ServidorWebService.Servidor(0, null, false, null);
        /// <summary>
        /// Pasta is the working folder where RPS and control files are written. Disposing it comes
        /// last in Dispose, after the connection and server are done.
        /// </summary>
        private readonly Dados m_Dados = new Dados();
        /// <summary>
        /// MachineKeySet keeps the private key out of the user profile store, and Exportable lets
        /// the key be exported. The PFX comes from the test data through Dados.Certificado.
        /// </summary>
        private readonly X509Certificate2 m_Certificado = new X509Certificate2(Dados.Certificado("cliente.pfx"), "1234", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
        /// <summary>
        /// Native connection handle. It stays null until Rodar or a test calls ServicoNFSe.Criar,
        /// and Dispose frees it only when it was set. Because Rodar reuses an existing handle, two
        /// Rodar calls in one test share one connection.
        /// </summary>
        private void* m_Conexao;

        /// <summary>
        /// Runs before every test, so each test has the server listening before any connection is
        /// made.
        /// </summary>
        public NFSeTests()
        {
            m_Servidor.Iniciar();
        }

        public void Dispose()
        {
            // Liberar is called only for a handle that was actually created, since several tests
            // never create one.
            if (m_Conexao != null) ServicoNFSe.Liberar(m_Conexao);
            m_Servidor.Parar();
            m_Dados.Dispose();
        }

        /// <summary>Hands an example RPS file to a connection of the family and runs the control file's steps.</summary>
        private string Rodar(string familia, string rps, string nome = "lote_RPS_1.xml", Func<string, string> mudar = null, tagREG_STATUS_NFSE_NFPS* status = null)
        {
            // Created on the first call with the server's "nfse" path. Later calls in the same
            // test ignore the family argument and keep the first connection.
            if (m_Conexao == null) m_Conexao = ServicoNFSe.Criar(familia, m_Servidor.Endereco + "nfse", m_Certificado);
            // The RPS lands in the working folder under the given name. The default is
            // lote_RPS_1.xml.
            string arquivo = Path.Combine(m_Dados.Pasta, nome);
            // The sample is chosen by the rps argument. For example, "abrasf" reads
            // nfse/abrasf_RPS_1.xml, and this is the sample most ABRASF-style families share.
            string texto = File.ReadAllText(Dados.Arquivo(Path.Combine("nfse", rps + "_RPS_1.xml")));
            // mudar lets a test edit the sample before it is written, such as removing a CNPJ or
            // changing QtdRPS to provoke a rejection.
            File.WriteAllText(arquivo, mudar == null ? texto : mudar(texto));
            PassosNFSe.CriarArquivoControle(m_Conexao, arquivo);
            // CriarArquivoControle names the control file after the RPS file. For example,
            // lote_RPS_1.xml becomes lote_CONTROL_1.xml, and outro_RPS_2.xml becomes
            // outro_CONTROL_2.xml.
            string controle = arquivo.Replace("RPS", "CONTROL");
            // Each ProcessarArquivoControle call advances the file by one step and returns 1 or 0,
            // so the loop calls it four times. The optional status record is passed to every call.
            for (int i = 0; i < 4; i++)
                PassosNFSe.ProcessarArquivoControle(m_Conexao, controle, status);
            return controle;
        }

        private static XmlDocument Ler(string arquivo)
        {
            var doc = new XmlDocument();
            doc.Load(arquivo);
            return doc;
        }

        /// <summary>
        /// Returns null when the node is absent and "" when it is present but empty. Tests rely on
        /// this difference, for example an empty ConseguiuConsultarNFSe versus a missing
        /// NumeroNFSe.
        /// </summary>
        private static string Valor(XmlDocument doc, string xpath) => doc.SelectSingleNode(xpath)?.InnerText;

        /// <summary>
        /// Each case pairs a family with the sample it sends. Ten families reuse the abrasf sample,
        /// while abrasf200 and betha have their own.
        /// </summary>
        [Theory]
        [InlineData("abrasf", "abrasf")]
        [InlineData("dourados", "abrasf")]
        [InlineData("maracanau", "abrasf")]
        [InlineData("fisslex", "abrasf")]
        [InlineData("cachoeiro", "abrasf")]
        [InlineData("ginfes", "abrasf")]
        [InlineData("issnet", "abrasf")]
        [InlineData("itajai", "abrasf")]
        [InlineData("recife", "abrasf")]
        [InlineData("canoas", "abrasf")]
        [InlineData("abrasf200", "abrasf200")]
        [InlineData("betha", "betha")]
        public void FamiliaAbrasfEnviaConsultaECancela(string familia, string rps)
        {
            // Points this variable at the server's "canoas" path before the connection is created.
            // The finally block clears it so later tests in the process don't inherit it.
            Environment.SetEnvironmentVariable("NFSE_CANOAS_ENDERECO", m_Servidor.Endereco + "canoas");
            try
            {
                string controle = Rodar(familia, rps);
                XmlDocument doc = Ler(controle);
                Assert.Equal("1", Valor(doc, "/LoteInfo/ConseguiuEnviarLote"));
                Assert.Equal("1", Valor(doc, "/LoteInfo/ConseguiuConsultarNFSe"));
                Assert.NotEmpty(Valor(doc, "/LoteInfo/Lote/Protocolo"));
                // The control file must hold two InfNfse elements after the four passes.
                Assert.Equal(2, doc.GetElementsByTagName("InfNfse").Count);
                // For dourados the situation query raises CNFSAUTOException. For the other
                // families the reply must carry situation 4, and the regex allows a space before
                // the closing angle bracket. The Replace strips betha's namespace attribute so the
                // same pattern matches.
                if (familia == "dourados")
                    Assert.Throws<CNFSAUTOException>(() => PassosNFSe.ConsultarSituacao(m_Conexao, controle));
                else
                    Assert.Matches("<Situacao ?>4</Situacao>", PassosNFSe.ConsultarSituacao(m_Conexao, controle).Replace(" xmlns=\"http://www.betha.com.br/e-nota-contribuinte-ws\"", ""));
                Assert.Contains("<Serie>A</Serie>", PassosNFSe.ConsultarPorRps(m_Conexao, controle));
                // The first cancel succeeds and returns DataHoraCancelamento. Cancelling the same
                // NFS-e again must then answer with code E79.
                Assert.Contains("DataHoraCancelamento", PassosNFSe.Cancelar(m_Conexao, controle));
                Assert.Contains("E79", PassosNFSe.Cancelar(m_Conexao, controle));
            }
            finally
            {
                Environment.SetEnvironmentVariable("NFSE_CANOAS_ENDERECO", null);
            }
        }

        [Fact]
        public void LoteRepetidoPreencheAListaDeErrosENaoEConsultado()
        {
            // The second run shares this connection and resends the same sample under a new file
            // name. The batch is then reported with E10, so the send flag is still 1 but the
            // consult flag stays empty.
            Rodar("abrasf", "abrasf");
            XmlDocument doc = Ler(Rodar("abrasf", "abrasf", "outro_RPS_2.xml"));
            Assert.Equal("1", Valor(doc, "/LoteInfo/ConseguiuEnviarLote"));
            Assert.Equal("", Valor(doc, "/LoteInfo/ConseguiuConsultarNFSe"));
            Assert.Equal("E10", Valor(doc, "/LoteInfo/Lote/ListaErrosEnvioLote/ErroEnvioLote/Codigo"));
        }

        [Fact]
        public void FisslexSituacaoDeProtocoloDesconhecidoE1()
        {
            // A processed batch is 4 (the family test); a protocol that the stand-in never gave is not received (1).
            string controle = Rodar("fisslex", "abrasf");
            // Rewrites every occurrence of the stored protocol in the control file to "999", then
            // queries the situation again and expects 1.
            File.WriteAllText(controle, File.ReadAllText(controle).Replace(Valor(Ler(controle), "/LoteInfo/Lote/Protocolo"), "999"));
            Assert.Contains("<Situacao>1</Situacao>", PassosNFSe.ConsultarSituacao(m_Conexao, controle));
        }

        [Fact]
        public void FisslexLeTambemASituacaoEscritaSemEspaco()
        {
            m_Conexao = ServicoNFSe.Criar("fisslex", m_Servidor.Endereco + "nfse", m_Certificado);
            // Replaces the network call with a fixed reply whose Situacao tag has no space.
            ServicoNFSe.De(m_Conexao).Chamar = (op, s) => "<ConsultarSituacaoLoteRpsResposta><Situacao>4</Situacao></ConsultarSituacaoLoteRpsResposta>";
            string consulta = "<ConsultarLoteRpsEnvio/>";
            // With that reply the call returns false. It also rewrites the request through ref,
            // renaming its root from ConsultarLoteRpsEnvio to ConsultarSituacaoLoteRpsEnvio.
            Assert.False(Module1.ConsultarSituacaoLote((CConexaoFisslex*)m_Conexao, ref consulta, ServicoNFSe.ConsultarSituacaoLote));
            Assert.Equal("<ConsultarSituacaoLoteRpsEnvio/>", consulta);
        }

        [Fact]
        public void PostSoapLevaOsAcentos()
        {
            // Only used to create the connection and run a batch first.
            Rodar("abrasf", "abrasf");
            string pedido = "<Pedido><InfPedidoCancelamento><IdentificacaoNfse><Numero>1</Numero></IdentificacaoNfse><CodigoCancelamento>Descrição: São Paulo</CodigoCancelamento></InfPedidoCancelamento></Pedido>";
            // The text returned by Chamada must contain the accented request fragment character
            // for character, so the accents survive the SOAP round trip.
            Assert.Contains(pedido, ServicoNFSe.Chamada((CConexaoNFSeBase*)m_Conexao, ServicoNFSe.CancelarNfse, "<CancelarNfseEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" + pedido + "</CancelarNfseEnvio>"));
        }

        [Fact]
        public void CaxiasEnviaEConsultaOLote()
        {
            string controle = Rodar("caxias", "caxias");
            XmlDocument doc = Ler(controle);
            // After the run both the batch and the NFS-e data carry sit 100, matched by local name
            // in any namespace.
            Assert.Equal("100", Valor(doc, "/LoteInfo/Lote/DadosLote/*[local-name()='sit']"));
            Assert.Equal("100", Valor(doc, "/LoteInfo/Lote/DadosNFSe/*[local-name()='sit']"));
            Assert.StartsWith("43", Valor(doc, "/LoteInfo/Lote/DadosNFSe/*[local-name()='chvAcessoNFSe']"));
            // Cancelling is not offered for this family, so the call throws and its message is
            // checked exactly.
            Assert.Equal("Não existe esse serviço para esta prefeitura.", Assert.Throws<CNFSAUTOException>(() => PassosNFSe.Cancelar(m_Conexao, controle)).Message);
        }

        [Fact]
        public void CaxiasRejeitadoGuardaSitEMotivo()
        {
            // Removes the provider CNPJ in the two places it appears in the caxias sample. The
            // reply then stores sit 217 and a motive starting with "Rejeicao" in
            // ListaErrosEnvioLote, and no consult happens.
            XmlDocument doc = Ler(Rodar("caxias", "caxias", mudar: t => t.Replace("<CNPJ>12345678000195</CNPJ><dhTrans>", "<dhTrans>").Replace("<CNPJ>12345678000195</CNPJ><xNome>", "<xNome>")));
            Assert.Equal("217", Valor(doc, "/LoteInfo/Lote/ListaErrosEnvioLote/*[local-name()='sit']"));
            Assert.StartsWith("Rejeicao", Valor(doc, "/LoteInfo/Lote/ListaErrosEnvioLote/*[local-name()='mot']"));
            Assert.Equal("", Valor(doc, "/LoteInfo/ConseguiuConsultarNFSe"));
        }

        [Fact]
        public void IPMEnviaEGuardaANFSe()
        {
            XmlDocument doc = Ler(Rodar("ipm", "ipm"));
            Assert.Equal("1", Valor(doc, "/LoteInfo/ConseguiuEnviarLote"));
            Assert.Equal("1", Valor(doc, "/LoteInfo/NumeroNFSe"));
            // The stored verifier code must be exactly eight characters long.
            Assert.Equal(8, Valor(doc, "/LoteInfo/CodigoVerificadorNFSe").Length);
        }

        [Fact]
        public void IPMComErroPreencheErroEnvioLote()
        {
            // Without the cpfcnpj element the error text starts with "00003", and no NumeroNFSe
            // element is written.
            XmlDocument doc = Ler(Rodar("ipm", "ipm", mudar: t => t.Replace("<cpfcnpj>12345678000195</cpfcnpj>", "")));
            Assert.StartsWith("00003", Valor(doc, "/LoteInfo/ErroEnvioLote/Erro"));
            Assert.Null(doc.SelectSingleNode("/LoteInfo/NumeroNFSe"));
        }

        [Fact]
        public void DSFEnviaConsultaECancela()
        {
            string controle = Rodar("dsf", "dsf");
            XmlDocument doc = Ler(controle);
            Assert.Equal("1", Valor(doc, "/LoteInfo/ConseguiuConsultarNFSe"));
            // The consult result is stored in the control file as a ConsultaNFSe element.
            Assert.NotNull(doc.GetElementsByTagName("ConsultaNFSe")[0]);
            Assert.Contains("<NumeroNFe>1</NumeroNFe>", PassosNFSe.ConsultarPorRps(m_Conexao, controle));
            Assert.Contains("<NotasCanceladas>", PassosNFSe.Cancelar(m_Conexao, controle));
        }

        [Fact]
        public void DSFComErroPreencheAListaDeErros()
        {
            // Declares 3 RPS where the sample states 1. The error description names QtdRPS, and
            // the error code is 1.
            XmlDocument doc = Ler(Rodar("dsf", "dsf", mudar: t => t.Replace("<QtdRPS>1</QtdRPS>", "<QtdRPS>3</QtdRPS>")));
            Assert.Equal("1", Valor(doc, "/LoteInfo/ListaErrosEnvioLote/Erro/Codigo"));
            Assert.Contains("QtdRPS", Valor(doc, "/LoteInfo/ListaErrosEnvioLote/Erro/Descricao"));
            Assert.Equal("", Valor(doc, "/LoteInfo/ConseguiuConsultarNFSe"));
        }

        [Fact]
        public void DSFConsultaComErroVaiAoRegistroDeStatus()
        {
            // A zeroed status record on the stack, whose address is passed to the single
            // processing call below.
            var status = default(tagREG_STATUS_NFSE_NFPS);
            m_Conexao = ServicoNFSe.Criar("dsf", m_Servidor.Endereco + "nfse", m_Certificado);
            string arquivo = Path.Combine(m_Dados.Pasta, "dsf_RPS_1.xml");
            File.Copy(Dados.Arquivo(Path.Combine("nfse", "dsf_RPS_1.xml")), arquivo);
            PassosNFSe.CriarArquivoControle(m_Conexao, arquivo);
            string controle = arquivo.Replace("RPS", "CONTROL");
            // A batch that the service does not know: its query answers with an error.
            File.WriteAllText(controle, File.ReadAllText(controle).Replace("<ConseguiuEnviarLote />", "<ConseguiuEnviarLote>1</ConseguiuEnviarLote><NumeroLote>999</NumeroLote>"));
            PassosNFSe.ProcessarArquivoControle(m_Conexao, controle, &status);
            // Reads two null-terminated byte strings at fixed offsets of the status record. The
            // same error description is also written to ListaErrosConsultaLote in the control
            // file.
            Assert.Equal("1", new string((sbyte*)&status + 0x260));
            Assert.Equal("Lote nao encontrado", new string((sbyte*)&status + 0x266));
            Assert.Equal("Lote nao encontrado", Valor(Ler(controle), "/LoteInfo/ListaErrosConsultaLote/Erro/Descricao"));
        }

        [Fact]
        public void SaoPauloEnviaConsultaPorRpsECancela()
        {
            var status = default(tagREG_STATUS_NFSE_NFPS);
            string controle = Rodar("saopaulo", "saopaulo", status: &status);
            XmlDocument doc = Ler(controle);
            Assert.Equal("1", Valor(doc, "/LoteInfo/ConseguiuConsultarNFSe"));
            // Two NFe elements, in any namespace, sit directly under LoteInfo.
            Assert.Equal(2, doc.SelectNodes("/LoteInfo/*[local-name()='NFe']").Count);
            // After all four passes the string at this offset of the status record is empty.
            Assert.Equal("", new string((sbyte*)&status + 0x260));
            Assert.Contains("<NumeroNFe>1</NumeroNFe>", PassosNFSe.ConsultarPorRps(m_Conexao, controle));
            Assert.Contains("<Sucesso>true</Sucesso>", PassosNFSe.Cancelar(m_Conexao, controle));
        }

        [Fact]
        public void SaoPauloComErroPreencheAListaDeErros()
        {
            // Declares 3 RPS where the sample states 2, so the send is rejected and the consult
            // flag stays empty.
            XmlDocument doc = Ler(Rodar("saopaulo", "saopaulo", mudar: t => t.Replace("<QtdRPS>2</QtdRPS>", "<QtdRPS>3</QtdRPS>")));
            Assert.Contains("QtdRPS", Valor(doc, "/LoteInfo/ListaErrosEnvioLote/Erro/Descricao"));
            Assert.Equal("", Valor(doc, "/LoteInfo/ConseguiuConsultarNFSe"));
        }

        [Fact]
        public void FGMAISSNaoTemOServicoNoCodigo()
        {
            // Uses the server's base address without the "nfse" path. Processing the ABRASF sample
            // then throws CNFSAUTOException.
            m_Conexao = ServicoNFSe.Criar("fgmaiss", m_Servidor.Endereco, m_Certificado);
            string arquivo = Path.Combine(m_Dados.Pasta, "f_RPS_1.xml");
            File.Copy(Dados.Arquivo(Path.Combine("nfse", "abrasf_RPS_1.xml")), arquivo);
            PassosNFSe.CriarArquivoControle(m_Conexao, arquivo);
            Assert.Throws<CNFSAUTOException>(() => PassosNFSe.ProcessarArquivoControle(m_Conexao, arquivo.Replace("RPS", "CONTROL"), null));
        }

        // ---- reply rewriters ----

        [Fact]
        public void MaracanauRefazAListaDeMensagensECompletaADataDeEmissao()
        {
            // The last argument selects the operation. With 0, a RecepcionarLoteRpsResposta root
            // is renamed to EnviarLoteRpsResposta.
            Assert.Equal("<EnviarLoteRpsResposta/>", Module1.TratarMensagemRetorno(null, "<RecepcionarLoteRpsResposta/>", 0));
            // With 1 and Sucesso false, the loose MensagemRetorno elements are gathered into a
            // ListaMensagemRetorno at the end.
            string falha = Module1.TratarMensagemRetorno(null, "<ConsultarLoteRpsResposta><Sucesso>false</Sucesso><MensagemRetorno><Codigo>1</Codigo></MensagemRetorno><MensagemRetorno><Codigo>2</Codigo></MensagemRetorno></ConsultarLoteRpsResposta>", 1);
            Assert.EndsWith("<ListaMensagemRetorno><MensagemRetorno><Codigo>1</Codigo></MensagemRetorno><MensagemRetorno><Codigo>2</Codigo></MensagemRetorno></ListaMensagemRetorno>", falha);
            // A date-only DataEmissao such as 2011-05-03 gains the time T00:00:00.
            Assert.Contains("<DataEmissao>2011-05-03T00:00:00</DataEmissao>", Module1.TratarMensagemRetorno(null, "<R><InfNfse><DataEmissao>2011-05-03</DataEmissao></InfNfse></R>", 1));
            // With 4, InfConfirmacaoCancelamento is renamed to Confirmacao. A failed cancel drops
            // Sucesso and lists its messages after DataHora.
            Assert.Equal("<R><Confirmacao/></R>", Module1.TratarMensagemRetorno(null, "<R><InfConfirmacaoCancelamento/></R>", 4));
            Assert.Contains("<CancelarNfseResposta><DataHora>x</DataHora><ListaMensagemRetorno><MensagemRetorno><Codigo>9</Codigo>",
                Module1.TratarMensagemRetorno(null, "<CancelarNfseResposta><Sucesso>false</Sucesso><DataHora>x</DataHora><MensagemRetorno><Codigo>9</Codigo></MensagemRetorno></CancelarNfseResposta>", 4));
        }

        [Fact]
        public void FisslexExtraiARespostaERefazAListaDeMensagens()
        {
            // With 0, only the inner EnviarLoteRpsResposta is kept and the wrapping element is
            // removed.
            Assert.Equal("<EnviarLoteRpsResposta><Protocolo>7</Protocolo></EnviarLoteRpsResposta>", Module1.TratarRetornoPorOperacaoFisslex(null, "<env><EnviarLoteRpsResposta><Protocolo>7</Protocolo></EnviarLoteRpsResposta></env>", 0));
            // tcMensagemRetorno becomes MensagemRetorno inside a new ListaMensagemRetorno.
            string lista = Module1.TratarRetornoConsultaLoteFisslex(null, "<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd\"><tcMensagemRetorno><Codigo>E4</Codigo></tcMensagemRetorno></ConsultarLoteRpsResposta>");
            Assert.EndsWith("<ListaMensagemRetorno><MensagemRetorno><Codigo>E4</Codigo></MensagemRetorno></ListaMensagemRetorno>", lista);
            // An empty xmlns attribute is removed, leaving its two surrounding spaces in place.
            Assert.Equal("<a><b  /></a>", Module1.TratarRetornoConsultaNFSePorRpsFisslex(null, "<a><b xmlns=\"\" /></a>"));
        }

        [Fact]
        public void FlyeNotaTrocaOsNomesDaCidade()
        {
            // ComplNfse becomes CompNfse, and the outer ConsultarLoteRpsResposta is dropped.
            Assert.Equal("<CompNfse>1</CompNfse>", Module1.RespostaConsultarLoteRpsFlyeNota(null, "<ConsultarLoteRpsResposta><ComplNfse>1</ComplNfse></ConsultarLoteRpsResposta>"));
            // The misspelled CancelarNfseReposta becomes CancelarNfseResposta, and both outer
            // wrappers are removed.
            Assert.Equal("<CancelarNfseResposta /><CompNfse />", Module1.RespostaCancelarNfseFlyeNota(null, "<x><CancelarNfseResposta><CancelarNfseReposta /><ComplNfse /></CancelarNfseResposta></x>"));
        }

        [Fact]
        public void GinfesTiraOsPrefixosEDaNomeAosErros()
        {
            // Removes the p1 prefix and renames ListaMensagemRetorno to ListaErrosEnvioLote and
            // MensagemRetorno to ErrosEnvioLote.
            Assert.Equal("<ListaErrosEnvioLote><ErrosEnvioLote><Codigo>E1</Codigo><Mensagem>m</Mensagem></ErrosEnvioLote></ListaErrosEnvioLote>",
                Module1.GinfesRemoverPrefixosNamespace(null, "<p1:ListaMensagemRetorno><p1:MensagemRetorno><p1:Codigo>E1</p1:Codigo><p1:Mensagem>m</p1:Mensagem></p1:MensagemRetorno></p1:ListaMensagemRetorno>"));
            // Prefixes are removed whatever their name, here both ns3 and ns8.
            Assert.Equal("<a><b/></a>", Module1.GinfesRemoverPrefixosNamespace(null, "<ns3:a><ns8:b/></ns3:a>"));
        }

        [Fact]
        public void ISSNetTiraOPrefixoTcEDaAUrl()
        {
            // Operation 1 strips the tc prefix, but operation 0 leaves it as it is.
            Assert.Equal("<a><b/></a>", Module1.TratarRetornoPorOperacao(null, "<tc:a><tc:b/></tc:a>", 1));
            Assert.Equal("<tc:a/>", Module1.TratarRetornoPorOperacao(null, "<tc:a/>", 0));
            // Operation 6 returns only the text of UrlVisualizacao.
            Assert.Equal("http://u", Module1.TratarRetornoPorOperacao(null, "<ConsultarUrlVisualizacaoNfseResposta><UrlVisualizacao>http://u</UrlVisualizacao></ConsultarUrlVisualizacaoNfseResposta>", 6));
        }

        // ---- the provider's tax ID in a message ----

        [Fact]
        public void CnpjDoPrestadorECpfDoRemetente()
        {
            string xml = File.ReadAllText(Dados.Arquivo(Path.Combine("nfse", "abrasf_RPS_1.xml")));
            // Reads the CNPJ from the ABRASF sample, while the FGMAISS reader returns null for the
            // same text. The DSF reader takes CPFCNPJRemetente from a Cabecalho.
            Assert.Equal("12345678000195", Module1.ObterCnpjPrestador((CConexaoNFSe*)null, xml));
            Assert.Null(Module1.FGMAISSBaseExtrairCnpjPrestador(null, xml));
            Assert.Equal("12345678909", Module1.DSFBaseGetCpfCnpjRemetente(null, "<Cabecalho><CPFCNPJRemetente>12345678909</CPFCNPJRemetente><Versao>1</Versao></Cabecalho>"));
        }

        // ---- control-file rules ----

        [Fact]
        public void ArquivoDeControleExistenteDescartaONovoRps()
        {
            // Builds a finished control file first, then offers a new RPS with the same base name.
            string controle = Rodar("abrasf", "abrasf");
            string antes = File.ReadAllText(controle);
            string rps = controle.Replace("CONTROL", "RPS");
            File.Copy(Dados.Arquivo(Path.Combine("nfse", "abrasf_RPS_1.xml")), rps);
            PassosNFSe.CriarArquivoControle(m_Conexao, rps);
            // The offered RPS is deleted, and the existing control file stays byte for byte the
            // same.
            Assert.False(File.Exists(rps));
            Assert.Equal(antes, File.ReadAllText(controle));
        }

        [Fact]
        public void RaizErradaEFlagAusente()
        {
            m_Conexao = ServicoNFSe.Criar("abrasf200", m_Servidor.Endereco + "nfse", m_Certificado);
            string arquivo = Path.Combine(m_Dados.Pasta, "x_CONTROL_1.xml");
            File.WriteAllText(arquivo, "<Outro/>");
            // A root other than LoteInfo throws with this exact message.
            Assert.Equal("Elemento raiz do arquivo de controle informado está incorreto",
                Assert.Throws<CNFSAUTOException>(() => Module1.ProcessarArquivoControle((CConexaoAbrasf200*)m_Conexao, arquivo)).Message);
            File.WriteAllText(arquivo, "<LoteInfo><Lote/></LoteInfo>");
            // A LoteInfo without the send flag returns 1, and the step writes an empty
            // ConseguiuEnviarLote element.
            Assert.Equal(1, Module1.ProcessarArquivoControle((CConexaoAbrasf200*)m_Conexao, arquivo));
            Assert.Contains("<ConseguiuEnviarLote />", File.ReadAllText(arquivo));
        }

        [Fact]
        public void LoteNaoProcessadoEsperaOProximoPasso()
        {
            m_Conexao = ServicoNFSe.Criar("abrasf", m_Servidor.Endereco + "nfse", m_Certificado);
            // The first fixed reply carries code E92.
            ServicoNFSe.De(m_Conexao).Chamar = (op, s) => "<ConsultarLoteRpsResposta><ListaMensagemRetorno><MensagemRetorno><Codigo>E92</Codigo></MensagemRetorno></ListaMensagemRetorno></ConsultarLoteRpsResposta>";
            string arquivo = Path.Combine(m_Dados.Pasta, "x_CONTROL_1.xml");
            // A control file already marked as sent with protocol 5, so the next step is the batch
            // consult.
            File.WriteAllText(arquivo, "<LoteInfo><ConseguiuEnviarLote>1</ConseguiuEnviarLote><ConseguiuConsultarNFSe/><Lote><ListaRps><R><Cnpj>1</Cnpj><InscricaoMunicipal>2</InscricaoMunicipal></R></ListaRps><Protocolo>5</Protocolo></Lote></LoteInfo>");
            // With E92 the step returns 1 and writes no ListaErrosConsultaLote, so the file waits
            // for another pass.
            Assert.Equal(1, PassosNFSe.ProcessarArquivoControle(m_Conexao, arquivo, null));
            Assert.Null(Ler(arquivo).SelectSingleNode("//ListaErrosConsultaLote"));
            ServicoNFSe.De(m_Conexao).Chamar = (op, s) => "<ConsultarLoteRpsResposta><ListaMensagemRetorno><MensagemRetorno><Codigo>E86</Codigo></MensagemRetorno></ListaMensagemRetorno></ConsultarLoteRpsResposta>";
            // With E86 the step returns 0, stores the code under ErroEnvioLote and sets
            // ConseguiuConsultarNFSe to 1.
            Assert.Equal(0, PassosNFSe.ProcessarArquivoControle(m_Conexao, arquivo, null));
            Assert.Equal("E86", Valor(Ler(arquivo), "//ListaErrosConsultaLote/ErroEnvioLote/Codigo"));
            Assert.Equal("1", Valor(Ler(arquivo), "/LoteInfo/ConseguiuConsultarNFSe"));
        }
    }
}
