/*
 * Contract for a POST-only MVC action that sends an email from an id, sender, recipient, subject
 * and body.
 */
using System.Web;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using System.Web.Mvc;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Interfaces
{
    public interface IServiceEnvioEmail
    {
        [HttpPost]
        ActionResult EnviarEmail(string id, string de, string para, string assunto, string mensagem);
    }
}
