/*
 * Sends generated HTML documents as email attachments through the installation's SMTP host and
 * port, and formats amounts in Brazilian notation for them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using ELDETEC.Radar.Data;

namespace ELDETEC.Radar.Folha.Relatorio.Leiaute
{
    /// <summary>
    /// Envia documentos gerados por e-mail pela conta SMTP da instalação; as falhas propagam.
    /// </summary>
    internal static class EnvioDocumento
    {
        public static bool Envia(string de, string[] para, string assunto, string mensagem, string sigla, IList<string> documentos)
        {
            // The account is read before the empty check, so a failure reading it surfaces even
            // when there is nothing to send.
            var conta = EMailDataService.Instance.Le();
            // No documents means no email, and the false result tells the caller that nothing was
            // sent.
            if (!documentos.Any())
                return false;

            using (var email = new MailMessage { From = new MailAddress(de), Subject = assunto, Body = mensagem ?? "" })
            using (var smtp = new SmtpClient(conta.ConfiguracaoSMTP.Host, conta.ConfiguracaoSMTP.Port))
            {
                // Addresses are trimmed and blanks skipped, so " a@x ; " style leftovers after
                // splitting do not reach MailAddress parsing.
                foreach (var destinatario in para.Select(p => p.Trim()).Where(p => p != ""))
                    email.To.Add(destinatario);
                for (int i = 0; i < documentos.Count; i++)
                {
                    // With sigla "CR", one document is named CR.html, and three are named
                    // CR_1.html, CR_2.html and CR_3.html.
                    var nome = documentos.Count == 1 ? sigla + ".html" : string.Format("{0}_{1}.html", sigla, i + 1);
                    email.Attachments.Add(new Attachment(new MemoryStream(Encoding.UTF8.GetBytes(documentos[i])), nome, "text/html"));
                }
                smtp.Send(email);
            }
            return true;
        }

        /// <summary>
        /// Two decimals with pt-BR separators; for example, -1234.5 becomes "-1.234,50".
        /// </summary>
        public static string Valor(decimal valor)
        {
            return valor.ToString("N2", CultureInfo.GetCultureInfo("pt-BR"));
        }
    }
}
