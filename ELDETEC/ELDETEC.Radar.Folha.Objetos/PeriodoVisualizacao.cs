/*
 * Holds only the start date of a viewing period.
 */
using System;

namespace ELDETEC.Radar.Folha.Objetos
{
    public class PeriodoVisualizacao
    {
        public DateTime DataInicial { get; set; }
    }
}
