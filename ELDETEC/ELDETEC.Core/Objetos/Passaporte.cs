/*
 * Plain data class holding Numero, Emissor and UF as text plus DataEmissao, all settable.
 */
using System;

namespace ELDETEC.Objetos
{
    public class Passaporte
    {
        public string Numero { get; set; }
        public string Emissor { get; set; }
        public DateTime DataEmissao { get; set; }
        public string UF { get; set; }
    }
}
