/*
 * Input for the restricted-area check: CPF, RG and password, each validated by data annotations
 * before the action sees them.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Models
{
    public class AreaRestritaModel
    {
        /// <summary>
        /// The whole value must match, so "123.456.789/00" passes and "12345678900" fails.
        /// </summary>
        [RegularExpression(@"\d{3}.\d{3}.\d{3}/\d{2}", ErrorMessage = "Campo deve ser preechido no formato: 123.456.789/00.")]
        [Required(ErrorMessage = "Campo obrigatório.")]
        [DisplayName("CPF")]
        public string Cpf { get; set; }

        [Required(ErrorMessage = "Campo obrigatório.")]
        [DisplayName("RG")]
        public string RG { get; set; }

        [Required(ErrorMessage = "Campo obrigatório.")]
        [StringLength(90,MinimumLength=8, ErrorMessage = "Campo deve conter no mínimo 8 caracteres contendo letras e números.")]
        [RegularExpression(@"(?!^[0-9]*$)(?!^[a-zA-Z]*$)^([a-zA-Z0-9]{2,})$", ErrorMessage = "Senha deve possuir letras e números.")]
        [DisplayName("Senha")]
        public string Senha { get; set; }
    }
}
