/*
 * Serves the income statement pages of the employee portal. Index returns the page, and
 * BuscarComprovante returns the "Comprovante" partial for a chosen year. The year is parsed,
 * checked against the first year the employee's branch allows, and then looked up through
 * FolhaHelper. Each failure becomes a ViewBag message rather than an error response. EnviarEmail
 * saves the sender and recipient to a cookie, then forwards the statement by e-mail and answers
 * with JSON.
 */
using System.Web.Mvc;
using ELDETEC.Radar;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Folha.Objetos;
using RadarWebNetMVC.Atributos;
using RadarWebNetMVC.Extensions;
using System.Collections.Generic;
using RadarWebNetMVC.Areas.PortalEmpregado.Interfaces;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Controllers
{
    [ControllerAutorizado]
    [AreaRestrita]
    [Authorize(Roles="COMPROVANTE_RENDIMENTOS")]
    [ModuloNecessario(Modulo.Folha)]
    [SessionValid]
    public class ComprovanteRendimentosController : Controller, IServiceEnvioEmail
    {
        public ViewResult Index()
        {
            return View();
        }

        public PartialViewResult BuscarComprovante(string ano)
        {
            // The year must be exactly four digits, or ParseExact throws FormatException; for
            // example "2023" becomes 1 January 2023.
            var anoBase = System.DateTime.ParseExact(ano, "yyyy", null);
            // The SessionValid filter redirects to login before the action runs when the session
            // holds no employee, so this cast finds one here.
            var funcionario = (Funcionario)System.Web.HttpContext.Current.Session["funcionario"];
            var filialFolhaBiz = DependencyHelper.GetInstance<FilialFolhaBiz>();

            var filialFolha = filialFolhaBiz.Le(funcionario.IdFilial);

            ComprovanteRendimentosModel comprovante = null;

            // The branch setting is compared as a plain year number; with a setting of 2020,
            // "2019" is refused and "2020" goes on to the lookup.
            if (anoBase.Year < filialFolha.DataVisualizacaoComprovantes)
            {
                ViewBag.mensagem = "O ano informado não está disponível para consulta.";
            }
            else
            {
                try
                {
                    comprovante = FolhaHelper.BuscarComprovante(anoBase);

                    if (comprovante == null)
                    { 
                        ViewBag.mensagem = "Nenhum comprovante encontrado para o ano especificado.";
                    }
                }
                catch (System.InvalidOperationException)
                {
                    // No information officer (or more than one principal) for the statement; any
                    // other failure is not caught here.
                    ViewBag.mensagem = "Não existe responsável de informação cadastrado para Comprovante de Rendimentos.";
                }
            }

            // The same partial is always rendered, with a null model whenever a message was set.
            return PartialView("Comprovante", comprovante);
        }

        [HttpPost]
        public ActionResult EnviarEmail(string ano, string de, string para, string assunto, string mensagem)
        {
            var cookies = new Dictionary<string, string> { 
                { "de", de }, 
                { "para", para }
            };
            // The cookie is written before sending, so the addresses are kept even when the send
            // fails.
            this.SalvarCookie(cookies, "email");

            bool retorno;
            try
            {
                // A non-numeric or negative year makes uint.Parse throw, which ends in the generic
                // catch below with the same failure message.
                retorno = FolhaHelper.EncaminharComprovante(uint.Parse(ano), de, para, assunto, mensagem);

                return retorno ? Json(new { success = true }, JsonRequestBehavior.AllowGet) 
                               : Json(new { success = false, message = "Erro ao enviar e-mail. Por favor verifique as configurações de e-mail no Radar Empresarial." }, JsonRequestBehavior.AllowGet);
            }
            catch(System.Exception)
            {
                return Json(new { success = false, message = "Erro ao enviar e-mail. Por favor verifique as configurações de e-mail no Radar Empresarial." }, JsonRequestBehavior.AllowGet);
            }
        }
    }
}
