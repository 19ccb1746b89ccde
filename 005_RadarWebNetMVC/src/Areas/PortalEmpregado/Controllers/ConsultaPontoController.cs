/*
 * Shows an employee's computed punch records for a chosen period. The GET action fills the form
 * with PontoHelper.DataInicial and DataFinal formatted as dd/MM/yyyy. The POST action parses both
 * dates back in that same format, asks PontoHelper.ObterMarcacoes for the records, and passes them
 * to the view through ViewBag.Marcacoes rather than through the model.
 */
using System;
using System.Globalization;
using System.Web.Mvc;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using RadarWebNetMVC.Atributos;
using ELDETEC.Radar;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Controllers
{
    /// <summary>
    /// As marcações apuradas do empregado num período (ConsultaPontoService).
    /// </summary>
    [SessionValid, ControllerAutorizado, ModuloNecessario(Modulo.Ponto), Authorize(Roles = "CONSULTA_PONTO")]
    public class ConsultaPontoController : Controller
    {
        public ViewResult Index()
        {
            return View(new ConsultaPontoModel
                {
                    DataInicial = PontoHelper.DataInicial().ToString("dd/MM/yyyy"),
                    DataFinal = PontoHelper.DataFinal().ToString("dd/MM/yyyy")
                });
        }

        [HttpPost]
        public ViewResult Index(ConsultaPontoModel model)
        {
            DateTime dataInicial, dataFinal;
            MarcacoesApuradasModel marcacoes = null;
            // Each date must match dd/MM/yyyy exactly, so "1/3/2024" or "2024-03-01" fails. The
            // second date is parsed only when the first succeeds.
            if (DateTime.TryParseExact(model.DataInicial, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dataInicial)
                && DateTime.TryParseExact(model.DataFinal, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dataFinal))
                marcacoes = PontoHelper.ObterMarcacoes(dataInicial, dataFinal);

            // One error covers both an unparsable date and a null result from ObterMarcacoes. The
            // form comes back with the values as typed.
            if (marcacoes == null)
                ModelState.AddModelError("", "Período inválido");
            ViewBag.Marcacoes = marcacoes;
            return View(model);
        }
    }
}
