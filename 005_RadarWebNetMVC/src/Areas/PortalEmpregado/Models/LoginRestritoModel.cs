/*
 * Form model with CPF and password, both required; an empty field shows "Campo obrigatório." under
 * the label set by DisplayName.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Models
{
    public class LoginRestritoModel
    {
        [Required(ErrorMessage = "Campo obrigatório.")]
        [DisplayName("CPF")]
        public string Cpf { get; set; }

        [Required(ErrorMessage = "Campo obrigatório.")]
        [DisplayName("Senha")]
        public string Senha { get; set; }
    }
}
