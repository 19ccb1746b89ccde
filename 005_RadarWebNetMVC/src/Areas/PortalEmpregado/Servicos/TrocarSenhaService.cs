/*
 * Changes the logged-in employee's normal or restricted-access password. Each method takes the
 * employee from session and checks the current password. It then sets the new one and saves
 * through the injected FuncionarioBiz. A failed check returns false before anything is changed or
 * saved.
 */
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Objetos;
using System.Web;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Servicos
{
    public class TrocarSenhaService
    {

        private readonly FuncionarioBiz funcionarioBiz;

        public TrocarSenhaService(FuncionarioBiz funcionarioBiz)
        {
            this.funcionarioBiz = funcionarioBiz;
        }

        public bool AlterarSenha(string senhaAtual, string novaSenha)
        {
            Funcionario funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            if (!funcionario.ValidatePassword(senhaAtual)) return false;
            funcionario.SetNewPassword(novaSenha);
            funcionarioBiz.Grava(ref funcionario);
            return true;
        }

        public bool AlterarSenhaAcessoRestrito(string senhaAtual, string novaSenha)
        {
            Funcionario funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            // Works on the separate restricted password pair, so the normal password is left as it
            // was.
            if (!funcionario.ValidateRestrictPassword(senhaAtual)) return false;
            funcionario.SetNewRestrictPassword(novaSenha);
            funcionarioBiz.Grava(ref funcionario);
            return true;
        }
    }
}
