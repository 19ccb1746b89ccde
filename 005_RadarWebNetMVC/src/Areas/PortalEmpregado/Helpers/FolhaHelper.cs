/*
 * Keeps the payroll services for the employee portal in the ASP.NET session and forwards portal
 * calls to them. ConstruirServicosFolha must run for a session before any other member: it
 * resolves the business objects through DependencyHelper, builds a ComprovanteRendimentosService
 * and a ReciboService for the given company, and stores them with the FilialFolhaBiz in session
 * slots. Each forwarding method reads its service back from the session on every call, so a
 * session without construction holds null in those slots. RolesDoFuncionario turns the release
 * flags of the logged-in employee's branch into role names, and FuncionarioPossuiRole checks one
 * name against that sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RadarWebNetMVC.Areas.PortalEmpregado.Servicos;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Biz;
using System.Web;
using ELDETEC.Radar.Objetos;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using ELDETEC.Radar.Folha.Biz.Helpers;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Objetos;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Helpers
{
    public static class FolhaHelper
    {
        // The services are the session's: built at login for its company, not shared with other users' requests.
        private static ReciboService reciboService { get { return (ReciboService)HttpContext.Current.Session["reciboService"]; } set { HttpContext.Current.Session["reciboService"] = value; } }
        private static ComprovanteRendimentosService comprovanteRendimentosService { get { return (ComprovanteRendimentosService)HttpContext.Current.Session["comprovanteRendimentosService"]; } set { HttpContext.Current.Session["comprovanteRendimentosService"] = value; } }
        /// <summary>
        /// The FilialFolhaBiz also stays in the session so RolesDoFuncionario can tell from a null
        /// slot that services were never built and return no roles.
        /// </summary>
        private static FilialFolhaBiz filialFolhaBiz { get { return (FilialFolhaBiz)HttpContext.Current.Session["filialFolhaBiz"]; } set { HttpContext.Current.Session["filialFolhaBiz"] = value; } }
        /// <summary>
        /// Called once per session with the opened company; calling it again replaces all three
        /// session entries with new instances for that company.
        /// </summary>
        public static void ConstruirServicosFolha(AbreEmpresaResult empresa)
        {
            // Assigned before the services are built because ComprovanteRendimentosService
            // receives this same instance.
            filialFolhaBiz = DependencyHelper.GetInstance<FilialFolhaBiz>();
            FolhaFuncionarioBiz folhaFuncionarioBiz = DependencyHelper.GetInstance<FolhaFuncionarioBiz>();
            EventoBiz eventoBiz = DependencyHelper.GetInstance<EventoBiz>();
            FilialBiz filialBiz = DependencyHelper.GetInstance<FilialBiz>();
            MunicipioBiz municipioBiz = DependencyHelper.GetInstance<MunicipioBiz>();
            CargoBiz cargoBiz = DependencyHelper.GetInstance<CargoBiz>();
            DepartamentoBiz departamentoBiz = DependencyHelper.GetInstance<DepartamentoBiz>();
            ResponsavelBiz responsavelBiz = DependencyHelper.GetInstance<ResponsavelBiz>();
            CalculoBiz calculoBiz = DependencyHelper.GetInstance<CalculoBiz>();
            // The comprovante service gets a hierarchy helper for the company; the recibo service
            // below gets a payroll employee helper for it.
            comprovanteRendimentosService = new ComprovanteRendimentosService(responsavelBiz, empresa, filialFolhaBiz, new EmpresaHierarquiaHelper(empresa));
            reciboService = new ReciboService(calculoBiz, folhaFuncionarioBiz, filialBiz, municipioBiz, cargoBiz, departamentoBiz, eventoBiz, new FuncionarioFolhaHelper(empresa));
        }

        /// <summary>
        /// The boolean result is the one returned by the comprovante service, passed through
        /// unchanged.
        /// </summary>
        public static bool EncaminharComprovante(uint ano, string de, string para, string assunto, string mensagem)
        {
            return comprovanteRendimentosService.EncaminhaEmail(ano, de, para, assunto, mensagem);
        }
        
        public static ComprovanteRendimentosModel BuscarComprovante(DateTime ano)
        {
            return comprovanteRendimentosService.BuscarComprovante(ano);
        }
        public static ReciboModel ObterRecibo(uint idCalculo)
        {
            return reciboService.ObterRecibo(idCalculo);
            
        }
        public static bool EncaminharRecibo(uint idCalculo, string de, string para, string assunto, string mensagem)
        {
            return reciboService.EncaminharEmail(idCalculo, de, para, assunto, mensagem);
        }
        public static Calculo[] BuscaCalculos()
        {
            return reciboService.BuscaCalculos();
        }
        /// <summary>
        /// Contains enumerates the role iterator and stops at the first match, so each call reads
        /// the branch again through filialFolhaBiz.Le.
        /// </summary>
        public static bool FuncionarioPossuiRole(string roleName)
        {
            return RolesDoFuncionario().Contains(roleName);
        }
        /// <summary>
        /// Runs lazily as an iterator, so the session reads happen only when the result is
        /// enumerated. Yields nothing when services were not built or the branch is not found.
        /// Otherwise names come in a fixed order: a branch with only LiberadoRecibo and
        /// LiberadoEndereco set yields RECIBO_PAGAMENTO then ENDERECO.
        /// </summary>
        public static IEnumerable<string> RolesDoFuncionario()
        {
            // Read before the null check, so once services are built the session must also hold
            // the employee, whose IdFilial selects the branch.
            Funcionario funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            if (filialFolhaBiz != null)
            {
                FilialFolha filial = filialFolhaBiz.Le(funcionario.IdFilial);
                if (filial != null)
                {
                    if (filial.LiberadoComprovante)
                    {
                        yield return "COMPROVANTE_RENDIMENTOS";
                    }
                    if (filial.LiberadoRecibo)
                    {
                        yield return "RECIBO_PAGAMENTO";
                    }
                    if (filial.LiberadoDadosPessoais)
                    {
                        yield return "DADOS_PESSOAIS";
                    }
                    if (filial.LiberadoDocumentos)
                    {
                        yield return "DOCUMENTOS";
                    }
                    if (filial.LiberadoEndereco)
                    {
                        yield return "ENDERECO";
                    }
                    if (filial.LiberadoDependentes)
                    {
                        yield return "DEPENDENTES";
                    }
                }
            }
        }
    }
}
