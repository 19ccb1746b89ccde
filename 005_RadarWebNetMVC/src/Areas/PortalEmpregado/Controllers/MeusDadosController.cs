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
    /// <summary>
    /// Each action also requires the role named in its own Authorize attribute.
    /// </summary>
    [AreaRestrita]
    [SessionValid]
    [ControllerAutorizado]
    public class MeusDadosController : Controller
    {
        [Authorize(Roles = "DADOS_PESSOAIS")]
        public ViewResult DadosPessoais()
        {
            DadosPessoaisModel dados = PortalEmpregadoHelper.BuscarDadosPessoais();
            return View(dados);
        }

        [Authorize(Roles = "DOCUMENTOS")]
        public ViewResult Documentos()
        {
            DocumentosModel dados = PortalEmpregadoHelper.BuscarDocumentos();
            return View(dados);
        }

        [Authorize(Roles = "ENDERECO")]
        public ViewResult Endereco()
        {
            var dados = PortalEmpregadoHelper.BuscarEndereco();
            return View(dados);
        }

		[Authorize(Roles = "DEPENDENTES")]
		public ViewResult Dependentes()
		{
			IEnumerable<DependenteModel> dados = PortalEmpregadoHelper.BuscarDependentes();
			return View(dados);
		}

		[HttpGet]
		[Authorize(Roles = "DEPENDENTES")]
		public ActionResult BuscaDadosDependente(int id)
		{
			List<DependenteModel> listModal = PortalEmpregadoHelper.BuscarDependentes().ToList();
			return Json(listModal[id], JsonRequestBehavior.AllowGet);
		}
    }
}
