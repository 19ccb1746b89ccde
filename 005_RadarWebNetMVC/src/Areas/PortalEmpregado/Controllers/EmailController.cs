/*
 * Builds the email popup partial view with a Mensagem. If an "email" cookie exists, the sender and
 * recipient come from its URL-encoded "de" and "para" values. If there is no cookie, the sender
 * comes from the logged-in employee held in session.
 */
using System.Web;
using System.Web.Mvc;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Objetos;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using RadarWebNetMVC.Extensions;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Controllers
{
    public class EmailController : Controller
    {
        public PartialViewResult MontarEmail()
        {
            HttpCookie cookie = this.ObterCookie("email");

            if (cookie == null)
            {

                // The session may hold no employee, for example before login, so De is only filled
                // when one is present.
                Funcionario funcionario = (Funcionario)System.Web.HttpContext.Current.Session["funcionario"];

                var mensagem = new Mensagem();

                if (funcionario != null)
                    mensagem.De = funcionario.Email;

                return PartialView("PopupEmail", mensagem);
            }
            else
            {
                // The cookie path never reads the session, so the stored sender wins over the
                // employee's current address.
                var mensagem = new Mensagem
                                   {
                                       De = HttpUtility.UrlDecode(cookie.Values["de"]),
                                       Para = HttpUtility.UrlDecode(cookie.Values["para"])
                                   };

                return PartialView("PopupEmail", mensagem);
            }
        }
    }
}
