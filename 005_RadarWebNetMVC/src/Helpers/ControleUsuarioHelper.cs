/*
 * Looks up an employee by code in the given company and returns it only when the password
 * validates. An unknown code or a wrong password gives null. The business object is disposed when
 * the method returns.
 */
using System.Web;
using ELDETEC.Radar;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Objetos;

namespace RadarWebNetMVC.Helpers
{
    public static class ControleUsuarioHelper
    {
        public static Funcionario FazerLogin(AbreEmpresaResult empresa, uint codigo, string senha)
        {
            using (var funcionarioBiz = new FuncionarioBiz(empresa))
            {
                var funcionario = funcionarioBiz.Existe(codigo);
                if (funcionario != null)
                {
                    if (funcionario.ValidatePassword(senha))
                    {
                        return funcionario;
                    }
                }
                return null;
            }
        }
    }
}
