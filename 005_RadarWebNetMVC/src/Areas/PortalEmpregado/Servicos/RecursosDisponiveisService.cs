/*
 * Lists the portal features the logged-in employee may open, as menu entries of label, controller
 * and action. Each entry depends on the company's Ponto and Folha modules and on the user's roles.
 * The time-marking entry depends instead on PontoHelper's check at the current time. Password
 * change is always offered, and the restricted version only to employees flagged for it.
 */
using System;
using System.Collections.Generic;
using ELDETEC.Radar;
using ELDETEC.Radar.Objetos;
using System.Web.Mvc;
using RadarWebNetMVC.Helpers;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Servicos
{
    public class RecursosDisponiveisService
    {
        private readonly AbreEmpresaResult empresa;

        public RecursosDisponiveisService(AbreEmpresaResult empresa)
        {
            this.empresa = empresa;
        }

        /// <summary>
        /// This is an iterator, so the session and user are read when the result is enumerated, not
        /// when the method is called. Each enumeration reads them again.
        /// </summary>
        public IEnumerable<DefinicaoRecursoDisponivel> ObterRecursosDisponiveis()
        {
            var funcionario = (Funcionario)System.Web.HttpContext.Current.Session["funcionario"];

            if (empresa.PossuiModulo(Modulo.Ponto))
            {
                if(System.Web.HttpContext.Current.User.IsInRole("CONSULTA_PONTO"))
                {
                    yield return new DefinicaoRecursoDisponivel("Consulta de Ponto", "ConsultaPonto", "Index", null);
                }

                // No role is needed here; the entry appears only while PontoHelper allows web
                // marking at this moment.
                if (PontoHelper.LiberadaMarcacaoWeb(DateTime.Now))
                {
                    yield return new DefinicaoRecursoDisponivel("Marcação", "Marcacao", "Index", null);
                }
            }

            if(empresa.PossuiModulo(Modulo.Folha))
            {

                if (System.Web.HttpContext.Current.User.IsInRole("RECIBO_PAGAMENTO"))
                {
                    yield return new DefinicaoRecursoDisponivel("Recibo", "Recibo", "Index", null);
                }
                if (System.Web.HttpContext.Current.User.IsInRole("COMPROVANTE_RENDIMENTOS"))
                {
                    yield return new DefinicaoRecursoDisponivel("Comprovante de Rendimentos", "ComprovanteRendimentos", "Index", null);
                }
            }

            // The personal data entries need either module, unlike the checks above, which need a
            // specific one.
            if(empresa.PossuiModulo(Modulo.Folha) || empresa.PossuiModulo(Modulo.Ponto))
            {
                if (System.Web.HttpContext.Current.User.IsInRole("DADOS_PESSOAIS"))
                {
                    yield return new DefinicaoRecursoDisponivel("Dados Pessoais", "MeusDados", "DadosPessoais", null);
                }
                if (System.Web.HttpContext.Current.User.IsInRole("DOCUMENTOS"))
                {
                    yield return new DefinicaoRecursoDisponivel("Documentos", "MeusDados", "Documentos", null);
                }
                if (System.Web.HttpContext.Current.User.IsInRole("ENDERECO"))
                {
                    yield return new DefinicaoRecursoDisponivel("Endereço", "MeusDados", "Endereco", null);
                }
            }
            
            // Dependents are offered only with Folha and without Ponto; having both modules hides
            // the entry.
            if(empresa.PossuiModulo(Modulo.Folha) && !empresa.PossuiModulo(Modulo.Ponto))
            {
                if (System.Web.HttpContext.Current.User.IsInRole("DEPENDENTES"))
                {
                    yield return new DefinicaoRecursoDisponivel("Dependentes", "MeusDados", "Dependentes", null);
                }
            }

            // Every employee gets this entry, whatever their modules or roles.
            yield return new DefinicaoRecursoDisponivel("Trocar Senha", "TrocarSenha", "Index", null);

            if(funcionario.TemRestrictPassword)
            {
                yield return new DefinicaoRecursoDisponivel("Trocar Senha Restrito", "TrocarSenha", "Restrito", null);
            }
        }
    }
}
