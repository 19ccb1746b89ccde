/*
 * Runs a kiosk where employees of a company with the Ponto module record a punch by entering
 * company, code and password. A successful post logs in, stores the employee in the session,
 * builds the Ponto services for that company, checks web punching for the current moment, then
 * records the current time.
 */
using System;
using System.Web;
using System.Web.Mvc;

using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using RadarWebNetMVC.Helpers;
using RadarWebNetMVC.Areas.QuiosqueMarcacao.Models;

using ELDETEC.Radar;

namespace RadarWebNetMVC.Areas.QuiosqueMarcacao.Controllers
{
	public class HomeController : Controller
	{
		public ViewResult Index()
		{
			CarregarEmpresas();

			// Prefills company and code from the "login" cookie; uint.Parse throws if the cookie
			// has no numeric Codigo.
			var cookie = Request.Cookies["login"];
			if (cookie != null)
			{
				var model = new UsuarioViewModel();
				model.Empresa = cookie.Values["Empresa"];
				model.Codigo = uint.Parse(cookie.Values["Codigo"]);
				return View(model);
			}

			return View();
		}

		[HttpPost]
		public ViewResult Index(UsuarioViewModel usuarioViewModel)
		{
			var empresa = DependencyHelper.GetInstance(usuarioViewModel.Empresa);

			var funcionario = ControleUsuarioHelper.FazerLogin(empresa, usuarioViewModel.Codigo, usuarioViewModel.Senha);

			// Loaded on every post because each return below renders the same view, which reads
			// ViewBag.Empresas.
			CarregarEmpresas();

			if (funcionario == null)
			{
				ModelState.AddModelError("", "Código ou senha inválidos.");
				return View("Index", usuarioViewModel);
			}

			Session["funcionario"] = funcionario;

			PontoHelper.ConstruirServicosPonto(empresa);

			if (!PontoHelper.LiberadaMarcacaoWeb(DateTime.Now))
			{
				ModelState.AddModelError("", "Registro alternativo de ponto não autorizado.");
				return View("Index");
			}

			DateTime hora = DateTime.Now;

			try
			{
				PontoHelper.Marcar(hora);
				TempData["MensagemSucesso"] = "Marcação realizada com sucesso.";
				return View("Index");
			}
			catch (Exception ex)
			{
				// The error view shows the exception's own message to the user.
				ModelState.AddModelError("", string.Format("Erro ao marcar hora. ({0})", ex.Message));
				return View("Index");
			}
		}

		private void CarregarEmpresas()
		{
			ViewBag.Empresas = RadarInterop.GetEmpresasInstaladas(Modulo.Ponto) ?? new string[0];
		}
	}
}
