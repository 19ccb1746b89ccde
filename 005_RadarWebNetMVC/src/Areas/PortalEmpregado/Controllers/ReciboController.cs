/*
 * Serves the employee's payslip pages. Index lists the payroll calculations from FolhaHelper as
 * display-ready strings, MostrarRecibo renders one payslip as a partial view, and EnviarEmail
 * forwards a payslip by e-mail and answers with JSON. Both POST actions receive the calculation id
 * as text and parse it to an unsigned integer before calling FolhaHelper. The class attributes
 * require a valid session, the Folha module and the RECIBO_PAGAMENTO role.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using RadarWebNetMVC.Areas.PortalEmpregado.Interfaces;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using RadarWebNetMVC.Atributos;
using RadarWebNetMVC.Extensions;
using ELDETEC;
using ELDETEC.Radar;
using ELDETEC.Radar.Objetos;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Controllers
{
    /// <summary>
    /// ModuloNecessario(Modulo.Folha) redirects to the login page when the session has no company
    /// or the company lacks the Folha module.
    /// </summary>
    [SessionValid, ModuloNecessario(Modulo.Folha), ControllerAutorizado, Authorize(Roles = "RECIBO_PAGAMENTO"), AreaRestrita]
    public class ReciboController : Controller, IServiceEnvioEmail
    {
        public ViewResult Index()
        {
            // The projection is lazy and is enumerated only when the view iterates it. Every field
            // is preformatted text, so the view does no formatting of its own.
            IEnumerable<CalculoModel> componenteFinanceiro = FolhaHelper.BuscaCalculos()
                .Select(calculo => new CalculoModel
                {
                    Id = calculo.Id.ToString(CultureInfo.InvariantCulture),
                    Competencia = calculo.Competencia.ParaMesAno().ToString(),
                    InicioFolha = calculo.InicioFolha.ToString("dd/MM/yyyy"),
                    FinalFolha = calculo.FinalFolha.ToString("dd/MM/yyyy"),
                    TipoCalculo = calculo.TipoFolha.GetDescricao(),
                    DataPagamento = calculo.Pagamento.ToString("dd/MM/yyyy")
                });
            return View(componenteFinanceiro);
        }

        [HttpPost]
        public PartialViewResult MostrarRecibo(string id)
        {
            ReciboModel recibo;
            try
            {
                // Every failure lands in the catch and renders the partial with a null model.
                // Examples are "abc" (FormatException), "-1" (OverflowException) or an error
                // inside ObterRecibo.
                recibo = FolhaHelper.ObterRecibo(uint.Parse(id));
            }
            catch (Exception)
            {
                recibo = null;
            }
            return PartialView("Recibo", recibo);
        }

        [HttpPost]
        public ActionResult EnviarEmail(string id, string de, string para, string assunto, string mensagem)
        {
            // The sender and recipient go into the "email" cookie before the send is attempted, so
            // they are kept even when sending fails.
            this.SalvarCookie(new Dictionary<string, string> { { "de", de }, { "para", para } }, "email");
            try
            {
                bool salvo = FolhaHelper.EncaminharRecibo(uint.Parse(id), de, para, assunto, mensagem);
                // A false return and a thrown exception give the same JSON error, so the client
                // only needs to test res.
                return salvo ? Json(new { res = true }, JsonRequestBehavior.AllowGet) : Json(new { res = false, msg = "Erro ao enviar e-mail. Por favor verifique as configurações de e-mail no Radar Empresarial." }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(new { res = false, msg = "Erro ao enviar e-mail. Por favor verifique as configurações de e-mail no Radar Empresarial." }, JsonRequestBehavior.AllowGet);
            }
        }
    }

    /// <summary>
    /// Holds one calculation row for the Index view, with the id and all dates already turned into
    /// strings.
    /// </summary>
    public sealed class CalculoModel
    {
        public string Id { get; set; }
        public string Competencia { get; set; }
        public string TipoCalculo { get; set; }
        public string InicioFolha { get; set; }
        public string FinalFolha { get; set; }
        public string DataPagamento { get; set; }
    }
}
