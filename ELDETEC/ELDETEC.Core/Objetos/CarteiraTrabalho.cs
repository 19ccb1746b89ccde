/*
 * Plain data class holding Numero, Serie and UF as text plus DataEmissao, with no validation.
 */
using System;

namespace ELDETEC.Objetos
{
    public class CarteiraTrabalho
    {
        public string Numero { get; set; }
        public string Serie { get; set; }
        public string UF { get; set; }
        public DateTime DataEmissao { get; set; }
    }
}
