/*
 * Builds the HTML body of an e-mail alert from the inherited alert fields. The company line and
 * header come first, then an HTML table of occurrences when one is set, and the footer last.
 * Subclasses fill the fields, and ToString only reads them.
 */
using System;
using System.Linq;
using System.Text;

namespace FPService.Dominio
{
	/// <summary>
	/// Aviso de Email de vencimento de ocorrências
	/// </summary>
	public abstract class AvisoEmail : Aviso
	{
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();

			stringBuilder.Append(Empresa).Append(',').AppendLine("<br/>").AppendLine("<br/>");			
			stringBuilder.AppendLine(Cabecalho).AppendLine("<br/>").AppendLine("<br/>");			

			if (TabelaOcorrencias != null)
			{
				stringBuilder.AppendLine("<br/>");

				stringBuilder.AppendLine("<html>");
				stringBuilder.AppendLine("<body>");

				stringBuilder.AppendLine("<table style='border: 1px solid black; border-collapse: collapse; cellspacing: 10px; cell-spacing: 10px; padding: 3px;'>");
				stringBuilder.AppendLine(TabelaOcorrencias.CabecalhoHtml);

				// Rows are ordered by NomeEmpregado, and OrderBy is stable, so rows with the same
				// name keep their source order.
				var ocorrencias = TabelaOcorrencias.Ocorrencias.OrderBy(x => x.NomeEmpregado).ToList();

				foreach (var ocorrencia in ocorrencias)
				{
					// Only bare "<td>" tags are rewritten to carry inline borders and padding,
					// because many mail clients drop stylesheets. A cell written with attributes
					// does not match and stays unstyled.
					stringBuilder.AppendLine(ocorrencia.HtmlRow()
					                         	.Replace("<td>", "<td style='padding: 5px; border-top: 1px solid black; border-bottom: 1px solid black; border-collapse: collapse;'>"));
				}

				stringBuilder.AppendLine("</table>").AppendLine();
				
				stringBuilder.AppendLine("</body>");
				stringBuilder.AppendLine("</html>");

				stringBuilder.AppendLine("<br/>");
				stringBuilder.AppendLine("<br/>");
			}

			stringBuilder.AppendLine(Rodape);

			return stringBuilder.ToString();
		}
	}
}
