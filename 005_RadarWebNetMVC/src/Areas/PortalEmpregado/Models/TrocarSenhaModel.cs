/*
 * Two password-change forms: the first only requires every field and a matching confirmation,
 * while the restricted form also enforces length and letter-and-digit composition on the new
 * password and its confirmation.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Models
{
    //Classe que representa o corpo do pedido de alteração de senha
    public class TrocarSenhaModel
    {
        [Display(Name = "Senha Atual")]
        [Required(ErrorMessage = "Campo obrigatório")]
        public string SenhaAtual { get; set; }
        [Required(ErrorMessage = "Campo obrigatório")]
        [Display(Name = "Nova Senha")]
        public string NovaSenha { get; set; }
        [Display(Name = "Confirma Senha")]
        [Required(ErrorMessage = "Campo obrigatório")]
        [System.Web.Mvc.Compare("NovaSenha", ErrorMessage = "Senhas devem ser iguais")]
        public string ConfirmaSenha { get; set; }
    }

    public class TrocarSenhaRestritaModel
    {
        [Required(ErrorMessage = "Campo obrigatório")]
        [Display(Name = "Senha Atual")]
        public string SenhaAtual { get; set; }

        /// <summary>
        /// Only ASCII letters and digits are allowed, and the lookaheads reject all-digit and
        /// all-letter strings; with 8 to 90 characters, "abc12345" passes, "12345678" fails, and
        /// "abcd123!" fails on the '!'.
        /// </summary>
        [StringLength(90, MinimumLength = 8, ErrorMessage = "Campo deve conter no mínimo 8 caracteres.")]
        [RegularExpression(@"(?!^[0-9]*$)(?!^[a-zA-Z]*$)^([a-zA-Z0-9]{2,})$", ErrorMessage = "Senha deve possuir letras e números.")]
        [Required(ErrorMessage = "Campo obrigatório")]
        [Display(Name = "Nova Senha")]
        public string NovaSenha { get; set; }

        [Required(ErrorMessage = "Campo obrigatório")]
        [StringLength(90, MinimumLength = 8, ErrorMessage = "Campo deve conter no mínimo 8 caracteres.")]
        [Display(Name = "Confirma Senha")]
        [RegularExpression(@"(?!^[0-9]*$)(?!^[a-zA-Z]*$)^([a-zA-Z0-9]{2,})$", ErrorMessage = "Senha deve possuir letras e números.")]
        [System.Web.Mvc.Compare("NovaSenha", ErrorMessage = "Senhas devem ser iguais")]
        public string ConfirmaSenha { get; set; }
    }
}
