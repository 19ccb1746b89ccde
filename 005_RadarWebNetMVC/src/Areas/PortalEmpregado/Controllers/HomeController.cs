/*
 * Serves the portal's home view to sessions that pass the class's two filters.
 */
using System.Web.Mvc;
using RadarWebNetMVC.Atributos;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Controllers
{
	[SessionValid]
	[ControllerAutorizado]
	public class HomeController : Controller
	{
		public ActionResult Index()
		{
			return View();
		}
	}
}
