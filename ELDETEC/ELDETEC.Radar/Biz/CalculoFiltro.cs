/*
 * Criteria for CalculoBiz.Busca. An empty employee list and null dates apply no filter.
 * IncluirRescisao starts true, so termination payrolls are included unless it is turned off.
 */
using System;
using System.Collections.Generic;

namespace ELDETEC.Radar.Biz
{
    /// <summary>
    /// Filtro de CalculoBiz.Busca; o que não é informado não filtra.
    /// </summary>
    public class CalculoFiltro
    {
        public CalculoFiltro()
        {
            Funcionarios = new List<uint>();
            IncluirRescisao = true;
        }

        public List<uint> Funcionarios { get; private set; }
        public bool IncluirRescisao { get; set; }
        public DateTime? DataPagamentoInicial { get; set; }
        public DateTime? DataPagamentoFinal { get; set; }
        public DateTime? InicioPeriodoPonto { get; set; }
        public DateTime? FimPeriodoPonto { get; set; }

        /// <summary>
        /// Once any employee is added, results are restricted to calculations that share at least
        /// one listed id.
        /// </summary>
        public void AdicionaFuncionario(uint idFuncionario)
        {
            Funcionarios.Add(idFuncionario);
        }
    }
}
