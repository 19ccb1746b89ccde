/*
 * Form data for sending a message; De and Para must be present and match the address pattern,
 * Assunto is required, and Corpo may be empty.
 */
using System.ComponentModel;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Models
{
    public class Mensagem
    {
        /// <summary>
        /// Accepts one address or several separated by semicolons, each optionally followed by
        /// whitespace; the service splits Para on ';'.
        /// </summary>
        [RegularExpression(@"^([\w-_.]+@[\w^_][.\w^_]*)(;\s*[\w-_.]+@[\w^_][.\w^_]*)*$", ErrorMessage = "E-mail com formato incorreto")]
        [Required(ErrorMessage = "Campo obrigatório.")]
        [DisplayName("De: ")]
        public string De { get; set; }
        [RegularExpression(@"^([\w-_.]+@[\w^_][.\w^_]*)(;\s*[\w-_.]+@[\w^_][.\w^_]*)*$", ErrorMessage = "E-mail com formato incorreto")]
        [Required(ErrorMessage = "Campo obrigatório.")]
        [DisplayName("Para: ")]
        public string Para { get; set; }
        [DisplayName("Assunto: ")]
        [Required(ErrorMessage = "Campo obrigatório.")]
        public string Assunto { get; set; }
        [DisplayName("Mensagem: ")]
        public string Corpo { get; set; }
    }
}
