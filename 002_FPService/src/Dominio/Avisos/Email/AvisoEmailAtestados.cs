/*
 * Builds the email notice for expiring medical certificates. The constructor stores the company
 * and the occurrences, then fills the subject, company, header text, a six-column occurrence table
 * and the footer, so the notice is complete once constructed.
 */
using System.Collections.Generic;
using FPService.Dominio.Ocorrencias;
using ELDETEC.Radar;

namespace FPService.Dominio.Avisos.Email
{
    public class AvisoEmailAtestados  : AvisoEmail
    {
        private readonly AbreEmpresaResult empresa;
        private readonly IEnumerable<OcorrenciaAtestado> ocorrencias;

        public AvisoEmailAtestados(AbreEmpresaResult empresa, IEnumerable<OcorrenciaAtestado> ocorrencias)
        {
            this.empresa = empresa;
            this.ocorrencias = ocorrencias;
            MontarAviso();
        }

        /// <summary>
        /// Sets the inherited notice fields. It must run after both fields are assigned, since it
        /// reads empresa.Empresa and hands the occurrences to the table.
        /// </summary>
        private void MontarAviso()
        {
            Assunto = "Comunicação de Vencimento de Atestados";
            Empresa = empresa.Empresa;
            Cabecalho = "O Radar Folha, através da Comunicação de Vencimentos, informa a Validade dos Atestados de seus empregados.";
            TabelaOcorrencias = new TabelaOcorrencias
            {
                CabecalhoHtml = "<tr><th>Codigo</th><th align='left'>Empregado</th><th align='left'>Cargo</th><th>Data Realizada</th><th>Tipo</th><th>Validade</th></tr>",
                Ocorrencias = ocorrencias
            };

            Rodape = "Atenciosamente, Equipe Exemplo";
        }
    }
}
