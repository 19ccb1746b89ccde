// Stand-in server (stubs/, not the product): plays the tax authority's NF-e/CT-e SOAP services, the
// cities' NFS-e services and the portal's WCF services on 127.0.0.1, so that the 004 library can be
// run and tested on this machine. Each reply is computed from the request; see the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ServidorWebService
{
    /// <summary>A request the server cannot answer with a service reply: it gets a SOAP Fault.</summary>
    public class FalhaSoap : Exception
    {
        /// <summary>
        /// Each connection carries a single request, because the reply sends Connection: close and
        /// Atender disposes the client after it. A real HTTP/1.1 server keeps the connection open
        /// for more requests by default.
        /// </summary>
        public FalhaSoap(string mensagem) : base(mensagem) { }
    }

    public partial class Servidor
    {
        static readonly XNamespace Soap11 = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Soap12 = "http://www.w3.org/2003/05/soap-envelope";
        static readonly XNamespace Enderecamento = "http://www.w3.org/2005/08/addressing";

        readonly TcpListener m_Ouvinte;
        readonly X509Certificate2 m_Certificado;
        readonly bool m_ExigeCertificadoCliente;
        readonly string m_DiretorioLog;
        readonly object m_Trava = new object();
        int m_Requisicoes;

        /// <param name="porta">0 picks a free port (see <see cref="Porta"/>).</param>
        /// <param name="certificado">null: plain http; else https (TLS 1.2) with this server certificate.</param>
        /// <param name="diretorioLog">null or a folder that receives each request and reply.</param>
        public Servidor(int porta, X509Certificate2 certificado, bool exigeCertificadoCliente, string diretorioLog)
        {
            m_Ouvinte = new TcpListener(IPAddress.Loopback, porta);
            m_Certificado = certificado;
            m_ExigeCertificadoCliente = exigeCertificadoCliente;
            m_DiretorioLog = diretorioLog;
            if (diretorioLog != null)
                Directory.CreateDirectory(diretorioLog);
        }

        /// <summary>tpAmb this server accepts (1 production, 2 homologation); another one is rejected (252).</summary>
        public int Ambiente { get; set; } = 2;

        public int Porta => ((IPEndPoint)m_Ouvinte.LocalEndpoint).Port;

        public string Endereco => (m_Certificado != null ? "https" : "http") + "://localhost:" + Porta + "/";

        public void Iniciar()
        {
            m_Ouvinte.Start();
            new Thread(Aceitar) { IsBackground = true }.Start();
        }

        public void Parar() => m_Ouvinte.Stop();

        void Aceitar()
        {
            while (true)
            {
                TcpClient cliente;
                try { cliente = m_Ouvinte.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Atender(cliente));
            }
        }

        void Atender(TcpClient cliente)
        {
            using (cliente)
            {
                try
                {
                    Stream fluxo = cliente.GetStream();
                    if (m_Certificado != null)
                    {
                        var ssl = new SslStream(fluxo, false, (s, c, ch, e) => c != null || !m_ExigeCertificadoCliente);
                        ssl.AuthenticateAsServer(m_Certificado, m_ExigeCertificadoCliente, SslProtocols.Tls12, false);
                        fluxo = ssl;
                    }
                    Processar(fluxo);
                    fluxo.Flush();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("conexão: " + ex.Message);
                }
            }
        }

        void Processar(Stream fluxo)
        {
            var linhas = LerCabecalho(fluxo).Split(new[] { "\r\n" }, StringSplitOptions.None);
            var inicio = linhas[0].Split(' ');
            var cabecalhos = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var linha in linhas.Skip(1).Where(l => l.Contains(':')))
                cabecalhos[linha.Substring(0, linha.IndexOf(':')).Trim()] = linha.Substring(linha.IndexOf(':') + 1).Trim();
            string Cabecalho(string nome) => cabecalhos.TryGetValue(nome, out var v) ? v : "";

            if (Cabecalho("Expect").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                Escrever(fluxo, "HTTP/1.1 100 Continue\r\n\r\n");
            byte[] corpo = Cabecalho("Transfer-Encoding").Equals("chunked", StringComparison.OrdinalIgnoreCase)
                ? LerPedacos(fluxo)
                : LerBytes(fluxo, int.TryParse(Cabecalho("Content-Length"), out var tamanho) ? tamanho : 0);

            int numero = Interlocked.Increment(ref m_Requisicoes);
            string caminho = inicio.Length > 1 ? inicio[1] : "/";
            string tipo = Cabecalho("Content-Type");
            int status = 200;
            string tipoResposta, resposta;
            if (tipo.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                tipoResposta = "text/xml; charset=iso-8859-1";
                resposta = RespostaMultipart(corpo, tipo);
            }
            else
            {
                bool soap12 = tipo.StartsWith("application/soap+xml", StringComparison.OrdinalIgnoreCase);
                string acao = soap12 ? ParametroAcao(tipo) : Cabecalho("SOAPAction").Trim('"');
                try
                {
                    resposta = RespostaSoap(Encoding.UTF8.GetString(corpo).TrimStart('\uFEFF'), acao, caminho, ref soap12);
                }
                catch (Exception ex)
                {
                    status = 500;
                    resposta = Falha(soap12, ex is FalhaSoap ? ex.Message : "Requisição inválida: " + ex.Message);
                }
                tipoResposta = (soap12 ? "application/soap+xml" : "text/xml") + "; charset=utf-8";
            }

            var bytes = tipoResposta.EndsWith("iso-8859-1") ? Encoding.GetEncoding("iso-8859-1").GetBytes(resposta) : Encoding.UTF8.GetBytes(resposta);
            Escrever(fluxo, string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                status, status == 200 ? "OK" : "Internal Server Error", tipoResposta, bytes.Length));
            fluxo.Write(bytes, 0, bytes.Length);

            Console.WriteLine("{0} {1} {2} -> {3}", numero, inicio[0], caminho, status);
            if (m_DiretorioLog != null)
            {
                File.WriteAllBytes(Path.Combine(m_DiretorioLog, numero.ToString("D4") + "-pedido.txt"), corpo);
                File.WriteAllText(Path.Combine(m_DiretorioLog, numero.ToString("D4") + "-resposta.txt"), resposta);
            }
        }

        static string ParametroAcao(string tipo)
        {
            foreach (var parte in tipo.Split(';').Select(p => p.Trim()))
                if (parte.StartsWith("action=", StringComparison.OrdinalIgnoreCase))
                    return parte.Substring(7).Trim('"');
            return "";
        }

        /// <summary>
        /// Routes by the first element of the SOAP body:
        /// - nfeDadosMsg/cteDadosMsg (NF-e, CT-e): the reply document goes in {operation}Result, the
        ///   operation being the last segment of the action (or the service's, from the path);
        /// - the portal operations, by name;
        /// - an operation wrapper whose parameter holds escaped XML (asmx, RPC): see RespostaParametro;
        /// - a known request document itself (raw POST, Betha): the reply document goes in the body.
        /// </summary>
        string RespostaSoap(string texto, string acao, string caminho, ref bool soap12)
        {
            var envelope = XElement.Parse(texto, LoadOptions.PreserveWhitespace);
            var ns = envelope.Name.Namespace;
            if (envelope.Name.LocalName != "Envelope" || (ns != Soap11 && ns != Soap12))
                throw new FalhaSoap("Não é um envelope SOAP");
            soap12 = ns == Soap12;
            var cabecalho = envelope.Element(ns + "Header");
            if (acao.Length == 0)
                acao = cabecalho?.Element(Enderecamento + "Action")?.Value ?? "";
            var operacao = envelope.Element(ns + "Body")?.Elements().FirstOrDefault() ?? throw new FalhaSoap("Corpo SOAP vazio");
            string nomeOperacao = operacao.Name.LocalName;
            string segmento = acao.Contains('/') ? acao.Substring(acao.LastIndexOf('/') + 1) : acao;
            XElement resultado;

            if (nomeOperacao.EndsWith("DadosMsg"))
            {
                var dados = operacao.Elements().FirstOrDefault() ?? throw new FalhaSoap(nomeOperacao + " vazio");
                string nome = segmento.Length > 0 ? segmento : Wsdl.Operacao(Path.GetFileNameWithoutExtension(caminho)) ?? throw new FalhaSoap("Operação não identificada");
                resultado = new XElement(operacao.Name.Namespace + (nome + "Result"), RespostaDocumento(dados, cabecalho) ?? throw Desconhecido(dados));
            }
            else if ((resultado = RespostaPortal(operacao)) == null
                && (resultado = RespostaParametro(operacao, cabecalho)) == null
                && (resultado = RespostaDocumento(operacao, cabecalho)) == null)
                throw Desconhecido(operacao);

            var cabecalhoResposta = new XElement(ns + "Header");
            var idMensagem = cabecalho?.Element(Enderecamento + "MessageID");
            if (idMensagem != null)
            {
                cabecalhoResposta.Add(new XElement(Enderecamento + "Action", new XAttribute(ns + "mustUnderstand", soap12 ? "true" : "1"), acao + "Response"));
                cabecalhoResposta.Add(new XElement(Enderecamento + "RelatesTo", idMensagem.Value));
            }
            return Envelope(ns, cabecalhoResposta, resultado);
        }

        /// <summary>
        /// An operation wrapper whose parameter holds escaped XML (asmx, RPC; several parameters: the last
        /// one). Reply wrapper {op}Response, or with "Envio" in its name, "Resposta" in its place; the
        /// member: "return" when the parameters are unqualified (RPC/literal), "Outputxml" for the
        /// ".Execute" services (Canoas), the reply document's name for the "...Envio" wrappers (Recife),
        /// else {op}Result; Recife's two other names are as its proxy declares them.
        /// </summary>
        XElement RespostaParametro(XElement operacao, XElement cabecalho)
        {
            var parametro = operacao.Elements().LastOrDefault(e => !e.HasElements && e.Value.TrimStart().StartsWith("<"));
            if (parametro == null)
                return null;
            var documento = XElement.Parse(parametro.Value);
            var resposta = RespostaDocumento(documento, cabecalho) ?? throw Desconhecido(documento);
            string nome = operacao.Name.LocalName, nomeResposta = nome.EndsWith("Envio") ? nome.Replace("Envio", "Resposta") : nome + "Response";
            var ns = operacao.Name.Namespace;
            if (parametro.Name.Namespace == XNamespace.None)
                return new XElement(ns + nomeResposta, new XAttribute(XNamespace.Xmlns + "ns2", ns.NamespaceName), new XElement("return", resposta.ToString(SaveOptions.DisableFormatting)));
            string membro = nome.EndsWith(".Execute") ? "Outputxml" : nome.EndsWith("Envio") ? resposta.Name.LocalName : nome + "Result";
            if (nome == "ConsultarSituacaoLoteRpsEnvio")
                nomeResposta = "ConsultarSituacaoLoteRpsNfseResposta";
            else if (nome == "ConsultarLoteRpsEnvio")
                membro = "ConsultarLoteRpsRpsResposta";
            return new XElement(ns + nomeResposta, new XElement(ns + membro, resposta.ToString(SaveOptions.DisableFormatting)));
        }

        static FalhaSoap Desconhecido(XElement e) => new FalhaSoap("Documento ou operação desconhecida: " + e.Name);

        static string Envelope(XNamespace ns, XElement cabecalho, XElement corpo)
        {
            var envelope = new XElement(ns + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", ns.NamespaceName),
                cabecalho != null && cabecalho.HasElements ? cabecalho : null, new XElement(ns + "Body", corpo));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting);
        }

        static string Falha(bool soap12, string mensagem)
        {
            var ns = soap12 ? Soap12 : Soap11;
            var falha = soap12
                ? new XElement(ns + "Fault", new XElement(ns + "Code", new XElement(ns + "Value", "soap:Sender")),
                    new XElement(ns + "Reason", new XElement(ns + "Text", new XAttribute(XNamespace.Xml + "lang", "pt-BR"), mensagem)))
                : new XElement(ns + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", mensagem));
            return Envelope(ns, null, falha);
        }

        /// <summary>IPM: multipart POST whose part "f1" holds the NFS-e file.</summary>
        string RespostaMultipart(byte[] corpo, string tipo)
        {
            string limite = "--" + tipo.Substring(tipo.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Trim('"');
            foreach (var parte in Encoding.UTF8.GetString(corpo).Split(new[] { limite }, StringSplitOptions.None))
            {
                int fimCabecalho = parte.IndexOf("\r\n\r\n");
                if (fimCabecalho > 0 && parte.Substring(0, fimCabecalho).Contains("name=\"f1\""))
                    return RespostaIPM(parte.Substring(fimCabecalho + 4).TrimEnd('\r', '\n', '-'));
            }
            return RespostaIPM("");
        }

        static string LerCabecalho(Stream fluxo)
        {
            var bytes = new List<byte>();
            while (bytes.Count < 4 || !(bytes[bytes.Count - 4] == '\r' && bytes[bytes.Count - 3] == '\n' && bytes[bytes.Count - 2] == '\r' && bytes[bytes.Count - 1] == '\n'))
            {
                int b = fluxo.ReadByte();
                if (b < 0)
                    throw new IOException("conexão fechada no cabeçalho");
                bytes.Add((byte)b);
            }
            return Encoding.ASCII.GetString(bytes.ToArray(), 0, bytes.Count - 4);
        }

        static byte[] LerBytes(Stream fluxo, int tamanho)
        {
            var bytes = new byte[tamanho];
            for (int lidos = 0, n; lidos < tamanho; lidos += n)
                if ((n = fluxo.Read(bytes, lidos, tamanho - lidos)) <= 0)
                    throw new IOException("conexão fechada no corpo");
            return bytes;
        }

        static byte[] LerPedacos(Stream fluxo)
        {
            var corpo = new MemoryStream();
            while (true)
            {
                var linha = new StringBuilder();
                for (int b; (b = fluxo.ReadByte()) != '\n';)
                    if (b < 0) throw new IOException("conexão fechada no corpo");
                    else if (b != '\r') linha.Append((char)b);
                int tamanho = Convert.ToInt32(linha.ToString().Split(';')[0].Trim(), 16);
                if (tamanho == 0)
                {
                    // After the zero-size chunk, only the bytes up to the first CRLF are read.
                    // That ends the body only when no trailer follows. HTTP/1.1 allows trailer
                    // lines before the closing empty line, and a real server reads them all.
                    LerCabecalhoFinal(fluxo);
                    return corpo.ToArray();
                }
                corpo.Write(LerBytes(fluxo, tamanho), 0, tamanho);
                LerBytes(fluxo, 2);
            }
        }

        static void LerCabecalhoFinal(Stream fluxo)
        {
            for (int anterior = -1, b; (b = fluxo.ReadByte()) >= 0; anterior = b)
                if (b == '\n' && anterior == '\r')
                    return;
        }

        static void Escrever(Stream fluxo, string texto)
        {
            var bytes = Encoding.ASCII.GetBytes(texto);
            fluxo.Write(bytes, 0, bytes.Length);
            fluxo.Flush();
        }
    }
}
