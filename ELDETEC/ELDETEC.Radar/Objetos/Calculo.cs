/*
 * A payroll calculation record: three competences, the payroll and time-clock periods, the payment
 * date and the kind of payroll, plus the Ids of the employees it covers.
 */
using System;
using System.Collections.Generic;

namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Um cálculo de folha (Calculo.xml) com os empregados calculados nele.
    /// </summary>
    public class Calculo
    {
        public Calculo()
        {
            // Starts the list empty, so code adding Ids to a new Calculo need not create the list
            // first.
            Funcionarios = new List<uint>();
        }

        public uint Id { get; set; }
        public Competencia Competencia { get; set; }
        public Competencia CompetenciaCalculo { get; set; }
        public Competencia CompetenciaTabela { get; set; }
        public DateTime InicioFolha { get; set; }
        public DateTime FinalFolha { get; set; }
        public DateTime Pagamento { get; set; }
        public DateTime InicioPonto { get; set; }
        public DateTime FinalPonto { get; set; }
        public TipoFolha TipoFolha { get; set; }
        public List<uint> Funcionarios { get; set; }
    }
}
