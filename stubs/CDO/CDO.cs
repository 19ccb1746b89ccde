// Stand-in for the COM CDO message library (DESIGN.md §5): messages read from and written to .eml files
// (RFC 822 headers Subject/From/To and the HTML part, quoted-printable or base64, single part or
// multipart). Only the members that the code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace CDO
{
    public interface IDataSource
    {
        void SaveToObject(object Source, string InterfaceName);
    }

    public interface IMessage
    {
        string Subject { get; set; }
        string From { get; set; }
        string To { get; set; }
        string HTMLBody { get; set; }
        bool AutoGenerateTextBody { get; set; }
        IDataSource DataSource { get; }
    }

    public interface IMessages : IEnumerable
    {
        string get_FileName(object Var);
    }

    public interface IDropDirectory
    {
        IMessages GetMessages(string DirName);
    }

    public class MessageClass : IMessage, IDataSource
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        public string Subject { get; set; } = "";
        public string From { get; set; } = "";
        public string To { get; set; } = "";
        public string HTMLBody { get; set; } = "";
        /// <summary>
        /// Stored but never read: SaveToObject always writes a plain-text part, whereas CDO
        /// generates a text body from HTMLBody only when this is true.
        /// </summary>
        public bool AutoGenerateTextBody { get; set; }
        public IDataSource DataSource => this;

        /// <summary>Writes the message as RFC 822 text into an ADODB.Stream ("_Stream").</summary>
        public void SaveToObject(object Source, string InterfaceName)
        {
            var stream = Source as ADODB.Stream;
            if (stream == null || InterfaceName != "_Stream")
                throw new ArgumentException("SaveToObject só grava em _Stream", nameof(InterfaceName));
            Encoding encoding = Encoding.GetEncoding(stream.Charset);
            var sb = new StringBuilder();
            sb.Append("From: ").Append(Cabecalho(From, encoding)).Append("\r\n");
            sb.Append("To: ").Append(Cabecalho(To, encoding)).Append("\r\n");
            sb.Append("Subject: ").Append(Cabecalho(Subject, encoding)).Append("\r\n");
            sb.Append("MIME-Version: 1.0\r\n");
            string html = Parte("text/html", HTMLBody, stream.Charset, encoding);
            // The code sets AutoGenerateTextBody: a plain-text part made from the HTML goes first.
            string fronteira = "----=_NextPart_" + Guid.NewGuid().ToString("N");
            string texto = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(HTMLBody, @"<(br|/p|/div|/tr)\b[^>]*>", "\r\n", RegexOptions.IgnoreCase), "<[^>]*>", ""));
            sb.Append("Content-Type: multipart/alternative; boundary=\"").Append(fronteira).Append("\"\r\n\r\n");
            sb.Append("--").Append(fronteira).Append("\r\n").Append(Parte("text/plain", texto, stream.Charset, encoding));
            sb.Append("--").Append(fronteira).Append("\r\n").Append(html);
            sb.Append("--").Append(fronteira).Append("--\r\n");
            stream.WriteText(sb.ToString());
        }

        private static string Cabecalho(string valor, Encoding encoding)
        {
            foreach (char ch in valor)
                if (ch > 126)
                    return "=?" + encoding.WebName + "?B?" + Convert.ToBase64String(encoding.GetBytes(valor)) + "?=";
            return valor;
        }

        private static string Parte(string tipo, string corpo, string charset, Encoding encoding)
        {
            var sb = new StringBuilder();
            sb.Append("Content-Type: ").Append(tipo).Append("; charset=\"").Append(charset).Append("\"\r\n");
            sb.Append("Content-Transfer-Encoding: quoted-printable\r\n\r\n");
            int coluna = 0;
            foreach (byte b in encoding.GetBytes(corpo.Replace("\r\n", "\n").Replace("\n", "\r\n")))
            {
                string s = (b == '\r' || b == '\n' || (b >= 32 && b < 127 && b != '=')) ? ((char)b).ToString() : "=" + b.ToString("X2");
                if (b == '\n') coluna = -s.Length;
                else if (coluna + s.Length > 75) { sb.Append("=\r\n"); coluna = 0; }
                sb.Append(s);
                coluna += s.Length;
            }
            return sb.Append("\r\n").ToString();
        }

        /// <summary>Reads an .eml file: headers (unfolded, encoded words decoded) and the HTML part.</summary>
        internal static MessageClass Ler(string arquivo)
        {
            string texto = Latin1.GetString(File.ReadAllBytes(arquivo));
            Dictionary<string, string> cabecalhos = LerCabecalhos(texto, out string corpo);
            var msg = new MessageClass();
            cabecalhos.TryGetValue("subject", out string s); msg.Subject = DecodificarPalavras(s ?? "");
            cabecalhos.TryGetValue("from", out s); msg.From = DecodificarPalavras(s ?? "");
            cabecalhos.TryGetValue("to", out s); msg.To = DecodificarPalavras(s ?? "");
            msg.HTMLBody = ProcurarHtml(cabecalhos, corpo) ?? "";
            return msg;
        }

        private static Dictionary<string, string> LerCabecalhos(string texto, out string corpo)
        {
            texto = texto.Replace("\r\n", "\n");
            int fim = texto.IndexOf("\n\n", StringComparison.Ordinal);
            string bloco = fim < 0 ? texto : texto.Substring(0, fim);
            corpo = fim < 0 ? "" : texto.Substring(fim + 2);
            var cabecalhos = new Dictionary<string, string>();
            foreach (string linha in Regex.Replace(bloco, @"\n[ \t]+", " ").Split('\n'))
            {
                int p = linha.IndexOf(':');
                if (p > 0)
                    cabecalhos[linha.Substring(0, p).Trim().ToLowerInvariant()] = linha.Substring(p + 1).Trim();
            }
            return cabecalhos;
        }

        private static string Parametro(string cabecalho, string nome)
        {
            Match m = Regex.Match(cabecalho ?? "", nome + @"\s*=\s*(""([^""]*)""|[^;\s]+)", RegexOptions.IgnoreCase);
            return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Value) : null;
        }

        private static string ProcurarHtml(Dictionary<string, string> cabecalhos, string corpo)
        {
            cabecalhos.TryGetValue("content-type", out string tipo);
            tipo = tipo ?? "text/plain";
            if (tipo.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                string fronteira = "--" + Parametro(tipo, "boundary");
                foreach (string parte in corpo.Split(new[] { fronteira }, StringSplitOptions.None))
                {
                    if (parte.StartsWith("--") || parte.Trim().Length == 0) continue;
                    string html = ProcurarHtml(LerCabecalhos(parte.TrimStart('\n'), out string corpoParte), corpoParte);
                    if (html != null) return html;
                }
                return null;
            }
            if (!tipo.StartsWith("text/html", StringComparison.OrdinalIgnoreCase))
                return null;
            cabecalhos.TryGetValue("content-transfer-encoding", out string cte);
            Encoding encoding = Encoding.GetEncoding(Parametro(tipo, "charset") ?? "us-ascii");
            byte[] bytes;
            switch ((cte ?? "").Trim().ToLowerInvariant())
            {
                case "base64": bytes = Convert.FromBase64String(corpo); break;
                case "quoted-printable": bytes = DecodificarQP(corpo); break;
                default: bytes = Latin1.GetBytes(corpo); break;
            }
            return encoding.GetString(bytes).Replace("\n", "\r\n");
        }

        private static byte[] DecodificarQP(string texto)
        {
            var bytes = new List<byte>();
            texto = texto.Replace("=\n", "");
            for (int i = 0; i < texto.Length; i++)
            {
                if (texto[i] == '=' && i + 2 < texto.Length && Uri.IsHexDigit(texto[i + 1]) && Uri.IsHexDigit(texto[i + 2]))
                {
                    bytes.Add(Convert.ToByte(texto.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                    bytes.Add((byte)texto[i]);
            }
            return bytes.ToArray();
        }

        private static string DecodificarPalavras(string valor)
        {
            return Regex.Replace(valor, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m =>
            {
                Encoding encoding = Encoding.GetEncoding(m.Groups[1].Value);
                string dado = m.Groups[3].Value;
                byte[] bytes = m.Groups[2].Value.ToUpperInvariant() == "B" ? Convert.FromBase64String(dado) : DecodificarQP(dado.Replace('_', ' '));
                return encoding.GetString(bytes);
            });
        }
    }

    public class DropDirectoryClass : IDropDirectory
    {
        /// <summary>The messages of the *.eml files of a folder.</summary>
        public IMessages GetMessages(string DirName)
        {
            var mensagens = new Messages();
            foreach (string arquivo in Directory.GetFiles(DirName, "*.eml"))
                mensagens.Add(MessageClass.Ler(arquivo), Path.Combine(DirName, Path.GetFileName(arquivo)));
            return mensagens;
        }

        private class Messages : IMessages
        {
            private readonly List<IMessage> m_Lista = new List<IMessage>();
            private readonly Dictionary<IMessage, string> m_Arquivos = new Dictionary<IMessage, string>();

            public void Add(IMessage msg, string arquivo) { m_Lista.Add(msg); m_Arquivos[msg] = arquivo; }
            public string get_FileName(object Var) => m_Arquivos[(IMessage)Var];
            public IEnumerator GetEnumerator() => m_Lista.GetEnumerator();
        }
    }
}
