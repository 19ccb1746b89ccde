/*
 * Builds the email notice for expiring foreign work permits, in the same way as the other notices:
 * the constructor keeps the company and the occurrences, then fills the subject, company, header,
 * occurrence table and footer.
 */
using System.Collections.Generic;
using FPService.Dominio.Ocorrencias;
using ELDETEC.Radar;

namespace FPService.Dominio.Avisos.Email
{
    public class AvisoEmailCarteirasEstrangeiras : AvisoEmail
    {
        private readonly AbreEmpresaResult empresa;
        private readonly IEnumerable<OcorrenciaCarteiraEstrangeira> ocorrencias;

        public AvisoEmailCarteirasEstrangeiras(AbreEmpresaResult empresa, IEnumerable<OcorrenciaCarteiraEstrangeira> ocorrencias)
        {
            this.empresa = empresa;
            this.ocorrencias = ocorrencias;
            MontarAviso();
        }

        private void MontarAviso()
        {
            Assunto = "Comunicação de Vencimento de Carteira Estrangeira";
            Empresa = empresa.Empresa;
            Cabecalho = "O Radar Folha, através da Comunicação de Vencimentos, informa a Validade da Carteira Estrangeira empregados.";
            // The six header columns are code, employee, role, permit, arrival date and validity.
            // The occurrences are passed to the table as given and are not enumerated here.
            TabelaOcorrencias = new TabelaOcorrencias
            {
                CabecalhoHtml = "<tr><th>Codigo</th><th align='left'>Empregado</th><th align='left'>Cargo</th><th>Carteira Estrangeira</th><th>Data Chegada</th><th>Validade</th></tr>",
                Ocorrencias = ocorrencias
            };

            Rodape = "Atenciosamente, Equipe Exemplo";
        }
    }
}
