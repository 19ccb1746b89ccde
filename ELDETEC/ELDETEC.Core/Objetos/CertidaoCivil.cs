/*
 * Plain data class in which Tipo is a TipoCertidaoCivil value and the municipality is kept as a
 * numeric id rather than a name.
 */
using System;

namespace ELDETEC.Objetos
{
    public class CertidaoCivil
    {
        public TipoCertidaoCivil Tipo { get; set; }
        public string Cartorio { get; set; }
        public string Livro { get; set; }
        public string Folha { get; set; }
        public string Matricula { get; set; }
        public DateTime DataEmissao { get; set; }
        public uint IdMunicipio { get; set; }
    }
}
