using System;

namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Período aquisitivo de férias de um empregado, com o saldo de dias ainda não gozados.
    /// </summary>
    public class PeriodoAquisitivo
    {
        public DateTime Inicio { get; set; }

        public DateTime Fim { get; set; }

        public decimal Saldo { get; set; }
    }
}
