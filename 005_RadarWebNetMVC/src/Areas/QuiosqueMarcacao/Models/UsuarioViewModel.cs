/*
 * The kiosk login fields: company, numeric code and password, with no validation attributes.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Security;

namespace RadarWebNetMVC.Areas.QuiosqueMarcacao.Models
{
    public class UsuarioViewModel
    {
        public string Empresa { get; set; }

        public uint Codigo { get; set; }

        public string Senha { get; set; }
    }
}
