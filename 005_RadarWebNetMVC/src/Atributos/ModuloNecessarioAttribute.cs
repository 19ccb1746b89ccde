using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using ELDETEC.Radar;

namespace RadarWebNetMVC.Atributos
{
    public class ModuloNecessarioAttribute : ActionFilterAttribute
    {
        private readonly Modulo[] modulo;

        public ModuloNecessarioAttribute(params Modulo[] modulo)
        {
            this.modulo = modulo;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var empresa = filterContext.HttpContext.Session["Empresa"];
            if (empresa == null)
                filterContext.Result = new RedirectToRouteResult(
                    new RouteValueDictionary
                        {{"action", "Index"}, {"controller", "Login"}, {"area", "PortalEmpregado"}});
            else
            {
                AbreEmpresaResult abreEmpresaResult = DependencyHelper.GetInstance(empresa.ToString());
                if (!modulo.All(abreEmpresaResult.PossuiModulo))
                    filterContext.Result = new RedirectToRouteResult(
                        new RouteValueDictionary
                            {{"action", "Index"}, {"controller", "Login"}, {"area", "PortalEmpregado"}});
            }
        }
    }
}
