using System;

namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Atestado de saúde ocupacional de um empregado.
    /// </summary>
    public class ExameASO
    {
        public DateTime DataRealizada { get; set; }

        public string Tipo { get; set; }

        public DateTime Validade { get; set; }
    }
}
