/*
 * Handles password changes for the normal login and for the restricted-area password. Each POST
 * action wraps its helper call in a delegate and passes it to AlterarSenha, together with the view
 * to re-render. AlterarSenha turns the outcome into a model error or a success message.
 */
using System;
using System.Web.Mvc;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using RadarWebNetMVC.Atributos;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Controllers
{
    [SessionValid, ControllerAutorizado]
    public class TrocarSenhaController : Controller
    {
        public ViewResult Index()
        {
            return View();
        }

        public ViewResult Restrito()
        {
            return View("Restrito");
        }

        [HttpPost]
        public ViewResult Index(TrocarSenhaModel trocarSenhaModel)
        {
            // The lambda defers the helper call so that it runs inside AlterarSenha's try block,
            // where its exceptions become model errors.
            Func<bool> alterarSenhaAction = () => PortalEmpregadoHelper.AlterarSenha(trocarSenhaModel.SenhaAtual, trocarSenhaModel.NovaSenha);
            return AlterarSenha(alterarSenhaAction, "Index");
        }

        [HttpPost]
        public ViewResult Restrito(TrocarSenhaRestritaModel trocarSenhaModel)
        {
            Func<bool> alterarSenhaAction = () => PortalEmpregadoHelper.AlterarSenhaAcessoRestrito(trocarSenhaModel.SenhaAtual, trocarSenhaModel.NovaSenha);
            return AlterarSenha(alterarSenhaAction, "Restrito");
        }
        
        /// <summary>
        /// Every outcome re-renders the named view. False adds "Senha atual incorreta.", an
        /// exception adds its message, and success puts a message in TempData.
        /// </summary>
        ViewResult AlterarSenha(Func<bool> alterarSenhaAction, string view)
        {
            try
            {
                bool updated = alterarSenhaAction();
                if (updated == false)
                {
                    // The empty key makes this a model-level error that is not tied to one field.
                    ModelState.AddModelError("", "Senha atual incorreta.");
                    return View(view);
                }
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("", string.Format("Erro ao alterar senha. ({0})", ex.Message));
                return View(view);
            }

            TempData["MensagemSucesso"] = "Senha alterado com sucesso.";
            return View(view);
        }
    }
}
