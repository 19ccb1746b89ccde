/*
 * Plain data class holding Numero, OrgaoEmissor and UF as text plus DataEmissao, all settable.
 */
using System;

namespace ELDETEC.Objetos
{
    public class RG
    {
        public string Numero { get; set; }
        public string OrgaoEmissor { get; set; }
        public string UF { get; set; }
        public DateTime DataEmissao { get; set; }
    }
}
