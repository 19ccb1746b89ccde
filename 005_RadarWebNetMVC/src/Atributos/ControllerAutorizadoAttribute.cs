/*
 * Replaces the default unauthorized response with a redirect to the portal's Login/Index, so users
 * who fail a role check are sent to log in.
 */
using System.Web.Routing;
using System.Web.Mvc;

namespace RadarWebNetMVC.Atributos
{
    public class ControllerAutorizadoAttribute : AuthorizeAttribute
    {
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            filterContext.Result = new RedirectToRouteResult(
                new RouteValueDictionary
                {
                    { "action", "Index" },
                    { "controller", "Login" },
                    { "area", "PortalEmpregado" }
                });
        }
    }
}
