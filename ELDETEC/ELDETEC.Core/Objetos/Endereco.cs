/*
 * Address data in which Numero, CEP and CaixaPostalCEP are uint, so an unset value is 0. The city
 * is kept as IdCidade, while UF stays text.
 */
namespace ELDETEC.Objetos
{
    public class Endereco
    {
        public TipoEndereco TipoEndereco { get; set; }
        public string Logradouro { get; set; }
        public uint Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public uint CEP { get; set; }
        public uint IdCidade { get; set; }
        public string UF { get; set; }
        public string CaixaPostalNumero { get; set; }
        public uint CaixaPostalCEP { get; set; }
    }
}
