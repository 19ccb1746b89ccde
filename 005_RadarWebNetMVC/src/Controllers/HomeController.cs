using System.Web.Mvc;

namespace RadarWebNetMVC.Controllers
{
    /// <summary>
    /// A raiz do site leva ao portal do empregado.
    /// </summary>
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return RedirectToAction("Index", "Login", new { area = "PortalEmpregado" });
        }
    }
}
