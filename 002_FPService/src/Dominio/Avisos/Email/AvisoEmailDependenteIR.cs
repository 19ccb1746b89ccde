/*
 * Builds the e-mail alert for income-tax dependent expirations. The constructor stores the company
 * and occurrences, then fills the subject, company name, header, table and footer at once, so the
 * object is ready for AvisoEmail.ToString.
 */
using System.Collections.Generic;
using ELDETEC.Radar;
using FPService.Dominio.Ocorrencias;

namespace FPService.Dominio.Avisos.Email
{
	public class AvisoEmailDependenteIR : AvisoEmail
	{
		private readonly AbreEmpresaResult empresa;
		private readonly IEnumerable<OcorrenciaDependente> ocorrencias;

		public AvisoEmailDependenteIR(AbreEmpresaResult empresa, IEnumerable<OcorrenciaDependente> ocorrencias)
		{
			this.empresa = empresa;
			this.ocorrencias = ocorrencias;

			MontarAviso();
		}

		private void MontarAviso()
		{
			Assunto = "Comunicação de Vencimento de Dependentes IR";

			Empresa = empresa.Empresa;

			Cabecalho = "O Radar Folha, através da Comunicação de Vencimentos, informa o vencimento de Dependente IR de seus empregados.";

			// The table keeps a reference to the occurrence sequence as given. That sequence is
			// only enumerated later, when the body is rendered and sorted by employee.
			TabelaOcorrencias = new TabelaOcorrencias()
			                    	{
			                    		CabecalhoHtml =
			                    			"<tr><th>Codigo</th><th align='left'>Empregado</th><th align='left'>Cargo</th><th align='left'>Dependente</th><th align='left'>Parentesco</th><th>Nascimento</th><th>Vencimento</th></tr>",
			                    		Ocorrencias = ocorrencias
			                    	};

			Rodape = "Atenciosamente, ELDETEC Sistemas";
		}
	}
}
