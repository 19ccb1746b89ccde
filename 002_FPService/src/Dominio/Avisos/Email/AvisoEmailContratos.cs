/*
 * Builds the email notice for employment contracts nearing their end. The constructor stores the
 * company and the occurrences and then assembles the whole notice, so no separate setup call is
 * needed before use.
 */
using System.Collections.Generic;
using FPService.Dominio.Ocorrencias;
using ELDETEC.Radar;

namespace FPService.Dominio.Avisos.Email
{
    public class AvisoEmailContratos : AvisoEmail
    {
        private readonly AbreEmpresaResult empresa;
        private readonly IEnumerable<OcorrenciaContrato> ocorrencias;

        public AvisoEmailContratos(AbreEmpresaResult empresa, IEnumerable<OcorrenciaContrato> ocorrencias)
        {
            this.empresa = empresa;
            this.ocorrencias = ocorrencias;
            MontarAviso();
        }

        private void MontarAviso()
        {
            Assunto = "Comunicação de Vencimento do Contrato de Trabalho - Contrato";
            Empresa = empresa.Empresa;
            Cabecalho = "O Radar Folha, através da Comunicação de Vencimentos, informa o Vencimento do Término do Contrato de Trabalho de seus empregados.";
            // The table columns are code, employee, role, contract type, days and contract end
            // date. The employee and role headers are left-aligned, and the others keep default
            // alignment.
            TabelaOcorrencias = new TabelaOcorrencias
            {
                CabecalhoHtml = "<tr><th>Codigo</th><th align='left'>Empregado</th><th align='left'>Cargo</th><th>Tipo de Contrato</th><th>Dias</th><th>Término Contrato</th></tr>",
                Ocorrencias = ocorrencias
            };

            Rodape = "Atenciosamente, Equipe Exemplo";
        }
    }
}
