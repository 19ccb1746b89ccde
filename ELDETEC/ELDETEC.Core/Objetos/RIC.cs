/*
 * Plain data class in which, as in CertidaoCivil, the municipality is kept as a numeric
 * IdMunicipio.
 */
using System;

namespace ELDETEC.Objetos
{
    public class RIC
    {
        public string Numero { get; set; }
        public string OrgaoEmissor { get; set; }
        public DateTime DataExpedicao { get; set; }
        public uint IdMunicipio { get; set; }
    }
}
