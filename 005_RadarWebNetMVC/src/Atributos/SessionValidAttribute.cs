using System;
using System.Web;
using System.Web.Mvc;
using ELDETEC.Radar;
using ELDETEC.Radar.Objetos;

namespace RadarWebNetMVC.Atributos
{
    /// <summary>
    /// Runs before the action. If the session is missing or holds no employee, the result is
    /// set to a redirect to the portal login and the action does not run.
    /// </summary>
    public class SessionValidAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var sessao = filterContext.HttpContext.Session;
            var funcionario = sessao == null ? null : sessao["funcionario"] as Funcionario;
            if (funcionario != null) return;
            filterContext.Result = new RedirectToRouteResult(
                new System.Web.Routing.RouteValueDictionary
                {
                    {"action", "Index"},
                    {"controller", "Login"},
                    {"area", "PortalEmpregado"},
                }
            );
        }
    }
}
