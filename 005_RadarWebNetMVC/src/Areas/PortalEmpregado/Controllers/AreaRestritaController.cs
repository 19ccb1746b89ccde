/*
 * Handles the restricted-area password: first registration and later login, both through
 * PortalEmpregadoHelper. Either success sets the session flag "acessoRestrito" that
 * AreaRestritaAttribute checks, then sends the user back to the referring page.
 */
using System;
using System.Web.Mvc;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using RadarWebNetMVC.Atributos;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Controllers
{
	[SessionValid]
	[ControllerAutorizado]
	public class AreaRestritaController : Controller
	{
		public ViewResult Index()
		{
			// The first-registration view is still returned; the message only tells employees
			// without CPF/RG that registering cannot succeed.
			if (!PortalEmpregadoHelper.FuncionarioPodeCadastrarAcessoRestrito())
				ViewBag.ErroSemDocumentos = "Não é possível utilizar a Área restrita por funcionários sem CPF/RG cadastrados.";

			return View("PrimeiroCadastro");
		}

		[HttpPost]
		public ActionResult Index(AreaRestritaModel model)
		{
			if (!PortalEmpregadoHelper.RegistraSenhaRestrita(model))
			{
				ModelState.AddModelError("", "Dados incorretos");
				return View("PrimeiroCadastro", model);
			}

			Session["acessoRestrito"] = true;

			// Returns to the page that posted the form when the browser sent a Referer header,
			// else to Home.
			return HttpContext.Request.UrlReferrer != null ? (ActionResult)new RedirectResult(HttpContext.Request.UrlReferrer.AbsoluteUri) : RedirectToAction("Index", "Home");
		}

		[HttpPost]
		public ActionResult Login(LoginRestritoModel model)
		{
			if (PortalEmpregadoHelper.LogarUsuarioRestrito(model))
			{
				Session["acessoRestrito"] = true;
				return HttpContext.Request.UrlReferrer != null ? (ActionResult)new RedirectResult(HttpContext.Request.UrlReferrer.AbsoluteUri) : RedirectToAction("Index", "Home");
			}

			ModelState.AddModelError("", "Dados incorretos");
			return View(model);
		}
	}
}
