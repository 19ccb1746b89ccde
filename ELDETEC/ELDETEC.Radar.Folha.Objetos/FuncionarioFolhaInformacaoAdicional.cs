/*
 * Payroll data kept per employee beyond the shared record, matched through the inherited
 * IdFuncionario: salary type, salary value and dependents.
 */
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// O que a folha guarda de um empregado (FuncionarioFolhaInformacaoAdicional.xml da empresa).
    /// </summary>
    public class FuncionarioFolhaInformacaoAdicional : FuncionarioInformacaoAdicional
    {
        public FuncionarioFolhaInformacaoAdicional()
        {
            // Starts empty so that GetDependentes works on a new record.
            Dependentes = new List<Dependente>();
        }

        public TipoSalario TipoSalario { get; set; }

        public decimal Salario { get; set; }

        public List<Dependente> Dependentes { get; set; }

        public Dependente[] GetDependentes()
        {
            // ToArray returns a new array, so changes to it don't reach the list.
            return Dependentes.ToArray();
        }
    }
}
