/*
 * Handles employee login and logout for the portal. The GET action stores in session the list of
 * companies installed for the Ponto or PortalPromotions modules. It also prefills company and code
 * from a long-lived "login" cookie. The POST action validates code and password for the chosen
 * company, then sets authentication, cookie and session state and redirects home.
 */
namespace RadarWebNetMVC.Areas.PortalEmpregado.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Security;
    using Helpers;
    using RadarWebNetMVC.Helpers;
    using Models;
    using ELDETEC.Radar;
    using ELDETEC.Radar.Objetos;

    public class LoginController : Controller
    {
        public ActionResult Index()
        {
            // A null result becomes an empty array, so Concat below never receives null.
            var empresasPonto = RadarInterop.GetEmpresasInstaladas(Modulo.Ponto) ?? new string[0];
            var empresasPortal = RadarInterop.GetEmpresasInstaladas(Modulo.PortalPromotions) ?? new string[0];

            // Distinct merges companies installed for both modules, e.g. [A,B] and [B,C] give
            // [A,B,C].
            var todasEmpresasInstaladas = empresasPonto.Concat(empresasPortal)
                .Distinct().ToList();

            Session["EmpresasInstaladas"] = todasEmpresasInstaladas;


            var cookie = Request.Cookies["login"];

            if (cookie != null)
            {
                var usuario = new LogOnModel
                                  {
                                      Empresa = cookie.Values["Empresa"],
                                      Codigo = uint.Parse(cookie.Values["Codigo"])
                                  };

                return View(usuario);
            }

            return View();
        }

        [HttpPost]
        public ActionResult Index(LogOnModel usuario)
        {
            var empresa = DependencyHelper.GetInstance(usuario.Empresa);

            var funcionario = ControleUsuarioHelper.FazerLogin(empresa, usuario.Codigo, usuario.Senha);

            // A null employee means the credentials failed, so control falls through to the
            // generic error.
            if (funcionario != null)
            {
                // The second argument makes the authentication cookie persistent, keyed by the
                // code in invariant format.
                FormsAuthentication.SetAuthCookie(usuario.Codigo.ToString(CultureInfo.InvariantCulture), true);

                AdicionarCookieLogin(usuario);

                try
                {
                    Session["funcionario"] = funcionario;
                    Session["Empresa"] = usuario.Empresa;

                    PortalEmpregadoHelper.Init(empresa.Empresa);
                }
                catch (InvalidOperationException)
                {
                    ModelState.AddModelError("", "É necessário executar o Radar Ponto e Radar Folha para conversão de base.");
                    return View(usuario);
                }

                // Resources are loaded only after Init succeeds.
                CarregarRecursosDisponiveis();

                return RedirectToAction("Index", "Home");
            }

            ModelState.AddModelError("", "Código ou senha inválidos.");
            return View(usuario);
        }

        private void AdicionarCookieLogin(LogOnModel usuario)
        {
            var cookie = new HttpCookie("login");
            cookie.Values["Empresa"] = usuario.Empresa;
            cookie.Values["Codigo"] = usuario.Codigo.ToString(CultureInfo.InvariantCulture);
            // The ten-year expiry lets the GET action prefill company and code on later visits.
            cookie.Expires = DateTime.Now.AddYears(10);

            Response.Cookies.Add(cookie);
        }

        public void Logout()
        {
            FormsAuthentication.SignOut();

            Session.Abandon();
            // Abandon ends the session when the request completes, and RemoveAll clears its items
            // at once.
            Session.RemoveAll();
            FormsAuthentication.RedirectToLoginPage();
        }

        private void CarregarRecursosDisponiveis()
        {
            var recursosDisponiveis = PortalEmpregadoHelper.ObterRecursosDisponiveis();
            // An empty list replaces null, so readers of this session key need not check for null.
            Session["RecursosDisponiveis"] = recursosDisponiveis ?? new List<DefinicaoRecursoDisponivel>();
        }
    }
}
