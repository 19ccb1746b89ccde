/*
 * A company branch with its corporate name, its CPF or CNPJ number and its address.
 */
using ELDETEC.Objetos;

namespace ELDETEC.Radar.Objetos
{
    public class Filial
    {
        public uint Id { get; set; }
        public string RazaoSocial { get; set; }
        public string CPF_CNPJ { get; set; }
        public Endereco Endereco { get; set; }
    }
}
