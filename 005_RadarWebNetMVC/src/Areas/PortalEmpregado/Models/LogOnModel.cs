/*
 * Portal login input: a numeric employee code, a password and a company, all required.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Models
{
    public class LogOnModel
    {
        [Required(ErrorMessage = "Campo obrigatório.")]
        [Display(Name = "Código")]
        public uint Codigo { get; set; }

        [Required(ErrorMessage = "Campo obrigatório.")]
        [DataType(DataType.Password)]
        [Display(Name = "Senha")]
        public string Senha { get; set; }

        /// <summary>
        /// This required field has no custom message, so the framework's default error text
        /// applies.
        /// </summary>
        [Required]
        [Display(Name = "Empresa")]
        public string Empresa { get; set; }
    }
}
