/*
 * Manages the restricted-area password of the logged-in employee, read from the "funcionario"
 * session entry on each call. An employee qualifies only with a CPF and an RG number on file.
 * Registration checks both against the form and saves the new password through FuncionarioBiz.
 * Restricted login checks the CPF and the password, then checks that qualification again.
 */
using System.Web;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Objetos;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Servicos
{
    public class AcessoRestritoService
    {
        private readonly FuncionarioBiz funcionarioBiz;

        public AcessoRestritoService(FuncionarioBiz funcionarioBiz)
        {
            this.funcionarioBiz = funcionarioBiz;
        }

        public bool FuncionarioPodeCadastrarAcessoRestrito()
        {
            var funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            return !string.IsNullOrEmpty(funcionario.CPF) && funcionario.RG != null && !string.IsNullOrEmpty(funcionario.RG.Numero);
        }

        public bool RegistraSenhaRestrita(AreaRestritaModel model)
        {
            var funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            // All three form fields must be non-empty, and the CPF and RG number must match
            // exactly. Otherwise the method returns false and nothing is saved.
            if (!string.IsNullOrEmpty(model.Cpf) && !string.IsNullOrEmpty(model.RG) && !string.IsNullOrEmpty(model.Senha))
            {
                if (funcionario.CPF == model.Cpf && funcionario.RG != null && funcionario.RG.Numero == model.RG)
                {
                    funcionario.SetNewRestrictPassword(model.Senha);
                    funcionarioBiz.Grava(ref funcionario);
                    return true;
                }
            }
            return false;
        }

        public bool FuncionarioPossuiSenhaAcessoRestrito()
        {
            var funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            return funcionario.TemRestrictPassword;
        }

        public bool LogarUsuarioRestrito(LoginRestritoModel model)
        {
            var funcionario = (Funcionario) HttpContext.Current.Session["funcionario"];
            // The && operators short-circuit, so the password is validated only when the CPF
            // matches.
            return funcionario.CPF == model.Cpf && funcionario.ValidateRestrictPassword(model.Senha) && FuncionarioPodeCadastrarAcessoRestrito();
        }
    }
}
