/*
 * Action filter that lets an action run only when the session has a company and that company has
 * every module passed to the attribute. Otherwise it redirects the user to the portal's Login
 * page.
 */
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using ELDETEC.Radar;

namespace RadarWebNetMVC.Atributos
{
    public class ModuloNecessarioAttribute : ActionFilterAttribute
    {
        private readonly Modulo[] modulos;

        public ModuloNecessarioAttribute(params Modulo[] modulos)
        {
            this.modulos = modulos;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Setting filterContext.Result cancels the action and returns the redirect instead.
            var empresa = filterContext.HttpContext.Session["Empresa"];
            if (empresa == null)
                filterContext.Result = new RedirectToRouteResult(
                    new RouteValueDictionary
                        {{"action", "Index"}, {"controller", "Login"}, {"area", "PortalEmpregado"}});
            else
            {
                AbreEmpresaResult abreEmpresaResult = DependencyHelper.GetInstance(empresa.ToString());
                // All over an empty array is true, so with no modules given only the company check
                // applies. With Modulo.Folha, a company that lacks that module is redirected.
                if (!modulos.All(abreEmpresaResult.PossuiModulo))
                    filterContext.Result = new RedirectToRouteResult(
                        new RouteValueDictionary
                            {{"action", "Index"}, {"controller", "Login"}, {"area", "PortalEmpregado"}});
            }
        }
    }
}
