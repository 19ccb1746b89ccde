/*
 * Holds one employee's computed payroll in one calculation: identifiers, competence, payroll type,
 * payment date, a message, the computed events and the totals.
 */
using System;
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// A folha calculada de um empregado num cálculo: eventos e totalizadores.
    /// </summary>
    public class FolhaFuncionario
    {
        /// <summary>
        /// Both collections start non-null, so a new instance can be filled without null checks.
        /// </summary>
        public FolhaFuncionario()
        {
            Eventos = new List<EventoCalculado>();
            Totalizador = new TotalizadorFolha();
        }

        public uint IdCalculo { get; set; }
        public uint IdFuncionario { get; set; }
        public Competencia Competencia { get; set; }
        public TipoFolha TipoFolha { get; set; }
        public DateTime DataPagamento { get; set; }
        public string Mensagem { get; set; }
        public List<EventoCalculado> Eventos { get; set; }
        public TotalizadorFolha Totalizador { get; set; }

        /// <summary>
        /// ToArray gives a new array, so adding to or removing from it leaves Eventos unchanged.
        /// </summary>
        public EventoCalculado[] GetEventosCalculados()
        {
            return Eventos.ToArray();
        }
    }
}
