/*
 * Gates restricted actions: with no restricted password the first-registration view is shown, and
 * with one the session flag "acessoRestrito" must be true, else the login view; a missing flag
 * counts as false.
 */
using System.Web.Mvc;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;

namespace RadarWebNetMVC.Atributos
{
	public class AreaRestritaAttribute : ActionFilterAttribute
	{
		public override void OnActionExecuting(ActionExecutingContext filterContext)
		{
			bool possuiSenha = PortalEmpregadoHelper.FuncionarioPossuiSenhaAcessoRestrito();

			if (!possuiSenha)
			{
				filterContext.Result = new ViewResult { ViewName = "~/Areas/PortalEmpregado/Views/AreaRestrita/PrimeiroCadastro.cshtml" };
				return;
			}

			var sessao = filterContext.Controller.ControllerContext.HttpContext.Session;
			var acessoRestrito = (sessao["acessoRestrito"] ?? false).ToString();

			if (!bool.Parse(acessoRestrito))
				filterContext.Result = new ViewResult { ViewName = "~/Areas/PortalEmpregado/Views/AreaRestrita/Login.cshtml" };
		}
	}
}
