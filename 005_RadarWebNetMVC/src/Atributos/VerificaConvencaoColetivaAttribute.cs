/*
 * Sends a logged-in employee back to the portal login when web punching is not allowed for the
 * current date under PontoHelper's union check; requests without a Funcionario in the session pass
 * through unchanged.
 */
using System;
using System.Web.Mvc;
using System.Web.Routing;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using ELDETEC.Radar.Objetos;

namespace RadarWebNetMVC.Atributos
{
	public class VerificaConvencaoColetivaAttribute : ActionFilterAttribute
	{
		public override void OnActionExecuting(ActionExecutingContext filterContext)
		{
			if (filterContext.HttpContext.Session["funcionario"] is Funcionario)
			{
				if (!PontoHelper.LiberadaMarcacaoWeb(DateTime.Now))
				{
                    var rvd = new RouteValueDictionary {
                                                        { "action", "Index" },
                                                        { "controller", "Login" },
                                                        { "area", "PortalEmpregado" }
                                                    };
                    
                    filterContext.Result = new RedirectToRouteResult(rvd);
                }
			}
		}
	}
}
