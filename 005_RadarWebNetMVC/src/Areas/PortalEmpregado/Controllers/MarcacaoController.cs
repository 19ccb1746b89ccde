namespace RadarWebNetMVC.Areas.PortalEmpregado.Controllers
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Helpers;
    using RadarWebNetMVC.Atributos;
    using ELDETEC.Radar;
    using ELDETEC.Radar.Objetos;

    /// <summary>
    /// Punching needs the attendance module, a valid session and an authorized controller, all
    /// checked before any action runs.
    /// </summary>
    [VerificaConvencaoColetiva]
    [ModuloNecessario(Modulo.Ponto)]
    [ControllerAutorizado]
    [SessionValid]
    public class MarcacaoController : Controller
    {
       
        /// <summary>
        /// Prepara view para marcar hora.
        /// </summary>
        public ViewResult Index()
        {
            return View();
        }

        /// <summary>
        /// Marca hora e já retorna tela para a próxima marcação (só por POST: recarregar a página ou
        /// seguir um link não marca de novo).
        /// </summary>
        [HttpPost]
        public ViewResult Marcar()
        {
            // The server clock at request time is the punch moment, not any time sent by the
            // browser.
            DateTime momento = DateTime.Now;

            try
            {
                PontoHelper.Marcar(momento);

                TempData["MensagemSucesso"] = "Marcação realizada com sucesso.";
                
                return View("Index");
            }
            catch (Exception e)
            {
                // Any failure while punching is shown on the same view with its message instead of
                // an error page.
                ModelState.AddModelError("", string.Format("Erro ao marcar hora. ({0})", e.Message));

                return View("Index");
            }
        }
    }
}
