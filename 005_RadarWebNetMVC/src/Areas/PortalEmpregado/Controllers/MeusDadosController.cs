/*
 * Serves the signed-in employee's own records (personal data, documents, address and dependents)
 * as views, each action behind its own role, and returns a single dependent as JSON; every action
 * takes its data from parameterless PortalEmpregadoHelper calls, so this controller never chooses
 * which employee is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ELDETEC.Radar.Usuario.Biz;
using RadarWebNetMVC.Atributos;
using ELDETEC.Radar.Objetos;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Controllers
{
    [AreaRestrita]
    [SessionValid]
    [ControllerAutorizado]
    public class MeusDadosController : Controller
    {
        [Authorize(Roles = "DADOS_PESSOAIS")]
        public ViewResult DadosPessoais()
        {
            return View(PortalEmpregadoHelper.BuscarDadosPessoais());
        }

        [Authorize(Roles = "DOCUMENTOS")]
        public ViewResult Documentos()
        {
            return View(PortalEmpregadoHelper.BuscarDocumentos());
        }

        [Authorize(Roles = "ENDERECO")]
        public ViewResult Endereco()
        {
            return View(PortalEmpregadoHelper.BuscarEndereco());
        }

		[Authorize(Roles = "DEPENDENTES")]
		public ViewResult Dependentes()
		{
			return View(PortalEmpregadoHelper.BuscarDependentes());
		}

		[HttpGet]
		[Authorize(Roles = "DEPENDENTES")]
		public ActionResult BuscaDadosDependente(int id)
		{
			// The id is a position in this list, not a record key: id 0 returns the first
			// dependent, and an id outside 0 to Count-1 throws ArgumentOutOfRangeException.
			List<DependenteModel> dependentes = PortalEmpregadoHelper.BuscarDependentes().ToList();
			// AllowGet is required because MVC's Json result rejects GET requests without it.
			return Json(dependentes[id], JsonRequestBehavior.AllowGet);
		}
    }
}
