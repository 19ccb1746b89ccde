using System;

namespace ELDETEC.Radar.Ponto.Objetos
{
    /// <summary>
    /// Convenção coletiva de um sindicato com o período em que vale o registro alternativo de ponto.
    /// </summary>
    public class SindicatoWeb
    {
        public uint Id { get; set; }
        public string Nome { get; set; }
        public DateTime InicioPeriodo { get; set; }
        public DateTime FimPeriodo { get; set; }
    }
}
