/*
 * Builds a report as one HTML string: the description as title and heading, the company name as a
 * subheading, a first table of label/value pairs, and then a bordered table with a header row from
 * the column names and one row per data line. TrocaEmpresa can swap the company after
 * construction, so the name shown is the one set last. Each text piece goes through Texto before
 * it is written, so markup characters in the data show up as plain text.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using ELDETEC.Radar.Relatorio.Leiaute;

namespace ELDETEC.Radar.Interop
{
    /// <summary>
    /// Stand-in do gerador de leiautes do Radar (o renderizador da suíte não existe aqui): monta o
    /// documento como HTML simples a partir dos dados calculados.
    /// </summary>
    public class GeradorLeiautes : IGeradorLeiaute
    {
        private readonly string descricao;
        private AbreEmpresaResult empresa;

        public GeradorLeiautes(AbreEmpresaResult empresa, Modulo modulo, string sigla, string descricao)
        {
            this.empresa = empresa;
            this.descricao = descricao;
            Sigla = sigla;
        }

        public string Sigla { get; private set; }

        public void SetDesktop(string desktop)
        {
        }

        public void TrocaEmpresa(AbreEmpresaResult empresa)
        {
            this.empresa = empresa;
        }

        public string GeraHtml(IEnumerable<KeyValuePair<string, string>> campos, string[] colunas, IEnumerable<string[]> linhas)
        {
            var html = new StringBuilder();
            html.AppendFormat("<html><head><meta charset=\"utf-8\"><title>{0}</title></head><body>", Texto(descricao));
            html.AppendFormat("<h1>{0}</h1><h2>{1}</h2><table>", Texto(descricao), Texto(empresa.Empresa));
            foreach (var campo in campos)
                html.AppendFormat("<tr><th align=\"left\">{0}</th><td>{1}</td></tr>", Texto(campo.Key), Texto(campo.Value));
            html.Append("</table><table border=\"1\"><tr>");
            foreach (var coluna in colunas)
                html.AppendFormat("<th>{0}</th>", Texto(coluna));
            html.Append("</tr>");
            foreach (var linha in linhas)
            {
                html.Append("<tr>");
                // Cells are written as given, so a line shorter or longer than colunas gives a row
                // of that length.
                foreach (var celula in linha)
                    html.AppendFormat("<td>{0}</td>", Texto(celula));
                html.Append("</tr>");
            }
            return html.Append("</table></body></html>").ToString();
        }

        /// <summary>
        /// Null becomes an empty string before HTML encoding; for example, "A &amp; B" is written
        /// as "A &amp;amp; B".
        /// </summary>
        private static string Texto(string valor)
        {
            return WebUtility.HtmlEncode(valor ?? "");
        }
    }
}
