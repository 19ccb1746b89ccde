/*
 * One time punch: employee id, timestamp and punch kind.
 */
using System;

namespace ELDETEC.Radar.Ponto.Objetos
{
    public class Marcacao
    {
        public uint IdFuncionario { get; set; }
        public DateTime Data { get; set; }
        public TipoMarcacao Tipo { get; set; }
    }
}
