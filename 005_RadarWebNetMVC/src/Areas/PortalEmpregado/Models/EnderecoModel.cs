/*
 * Holds an employee's address and contact data, with every field as text and no validation or
 * logic, so numbers and postal codes are kept exactly as given.
 */
using System;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Models
{
    public class EnderecoModel
    {
        public String Endereco { get; set; }
        public String Numero { get; set; }
        public String Complemento { get; set; }
        public String Bairro { get; set; }
        public String Cep { get; set; }
        public String AlteracaoEndereco { get; set; }
        public String Telefone { get; set; }
        public String Celular { get; set; }
        public String Email { get; set; }
        public String CEPCaixaPostal { get; set; }
        public String NumeroCaixaPostal { get; set; }
        public String EnderecoResidencial { get; set; }
    }
}
