/*
 * Builds the vacation-expiration e-mail alert. The constructor stores the company and occurrences
 * and fills every alert field immediately, so AvisoEmail.ToString can render it with no further
 * setup.
 */
using System.Collections.Generic;
using ELDETEC.Radar;
using FPService.Dominio.Ocorrencias;

namespace FPService.Dominio.Avisos.Email
{
	public class AvisoEmailFerias : AvisoEmail
	{
		private readonly AbreEmpresaResult empresa;
		private readonly IEnumerable<OcorrenciaFerias> ocorrencias;

		public AvisoEmailFerias(AbreEmpresaResult empresa, IEnumerable<OcorrenciaFerias> ocorrencias)
		{
			this.empresa = empresa;
			this.ocorrencias = ocorrencias;

			MontarAviso();
		}

		private void MontarAviso()
		{
			Assunto = "Comunicação de Vencimento de Férias";

			Empresa = empresa.Empresa;

			Cabecalho = "O Radar Folha, através da Comunicação de Vencimentos, informa o Vencimento de Férias de seus empregados.";

			// The header declares seven columns: code, employee, position, acquisition period,
			// concession period, balance and due date. Row cells come from each occurrence's
			// HtmlRow at render time.
			TabelaOcorrencias = new TabelaOcorrencias()
			                    	{
			                    		CabecalhoHtml =
			                    			"<tr><th>Codigo</th><th align='left'>Empregado</th><th align='left'>Cargo</th><th>Período Aquisitivo</th><th>Período Consessivo</th><th>Saldo</th><th>Vencimento</th></tr>",
			                    		Ocorrencias = ocorrencias
			                    	};

			Rodape = "Atenciosamente, ELDETEC Sistemas";
		}
	}
}
