/*
 * Accepts SMTP connections on loopback and records each received message for the tests to inspect.
 * A background thread accepts clients and hands each one to its own background thread running
 * Atende. Atende answers each command with a fixed reply and adds a Mensagem to the shared list
 * when a DATA block ends. Dispose stops the listener, which ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FPService.Tests
{
    /// <summary>
    /// A minimal SMTP server on 127.0.0.1 that keeps each message's recipients and decoded body.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        public class Mensagem
        {
            public List<string> Para = new List<string>();
            public string Corpo;
        }

        /// <summary>
        /// Port 0 lets the system pick a free port; Port reads the chosen one back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<Mensagem> Mensagens = new List<Mensagem>();

        public SmtpSink()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Each client gets its own thread, so several connections can be served at
                        // once. Stopping the listener makes AcceptTcpClient throw, and the catches
                        // below turn that into a normal exit.
                        var cliente = listener.AcceptTcpClient();
                        new Thread(() => Atende(cliente)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        private void Atende(TcpClient cliente)
        {
            using (cliente)
            using (var stream = cliente.GetStream())
            using (var leitor = new StreamReader(stream, Encoding.ASCII))
            using (var escritor = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                escritor.WriteLine("220 sink");
                var mensagem = new Mensagem();
                string linha;
                while ((linha = leitor.ReadLine()) != null)
                {
                    // Commands are matched in upper case, but the address is cut from the original
                    // line. For example, "RCPT TO:<rh@localhost>" loses its 8-character prefix and
                    // angle brackets, leaving "rh@localhost".
                    var comando = linha.ToUpperInvariant();
                    if (comando.StartsWith("RCPT TO:"))
                        mensagem.Para.Add(linha.Substring(8).Trim().Trim('<', '>'));
                    if (comando == "DATA")
                    {
                        escritor.WriteLine("354 go");
                        var dados = new StringBuilder();
                        while ((linha = leitor.ReadLine()) != ".")
                            dados.Append(linha).Append("\r\n");
                        // Headers are split from the body at the first blank line; the body lines
                        // are joined and read as base64-encoded UTF-8.
                        var partes = dados.ToString().Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None);
                        mensagem.Corpo = Encoding.UTF8.GetString(Convert.FromBase64String(partes[1].Replace("\r\n", "")));
                        lock (Mensagens)
                            Mensagens.Add(mensagem);
                        // A fresh Mensagem, so a further message on the same connection starts
                        // without the previous recipients.
                        mensagem = new Mensagem();
                    }
                    if (comando == "QUIT")
                    {
                        escritor.WriteLine("221 bye");
                        return;
                    }
                    // Also reached after DATA, so this line serves as the reply to the end of the
                    // message.
                    escritor.WriteLine("250 ok");
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
