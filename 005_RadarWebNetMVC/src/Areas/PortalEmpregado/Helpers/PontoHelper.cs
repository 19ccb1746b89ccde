/*
 * Gives the employee portal and the kiosk their time-clock operations: reading and recording
 * punches, and deriving permissions from the employee's branch. Its services live in the session,
 * so ConstruirServicosPonto must have run in the session before the delegating methods, which
 * dereference consultaPontoService. The branch is read through filialPontoBiz using the
 * Funcionario stored under the session key "funcionario".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using RadarWebNetMVC.Areas.PortalEmpregado.Servicos;
using ELDETEC.Radar;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Ponto;
using ELDETEC.Radar.Ponto.Biz;
using ELDETEC.Radar.Ponto.Objetos;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Helpers
{
	public static class PontoHelper
	{
		// The services are the session's: built at login (or by the kiosk) for its company, not shared with other users' requests.
		private static ConsultaPontoService consultaPontoService { get { return (ConsultaPontoService)HttpContext.Current.Session["consultaPontoService"]; } set { HttpContext.Current.Session["consultaPontoService"] = value; } }
		private static FilialPontoBiz filialPontoBiz { get { return (FilialPontoBiz)HttpContext.Current.Session["filialPontoBiz"]; } set { HttpContext.Current.Session["filialPontoBiz"] = value; } }
		private static BuscaInfoApuracaoBiz buscaInfoApuracaoBiz { get { return (BuscaInfoApuracaoBiz)HttpContext.Current.Session["buscaInfoApuracaoBiz"]; } set { HttpContext.Current.Session["buscaInfoApuracaoBiz"] = value; } }
		private static SindicatoWebBiz sindicatoWebBiz { get { return (SindicatoWebBiz)HttpContext.Current.Session["sindicatoWebBiz"]; } set { HttpContext.Current.Session["sindicatoWebBiz"] = value; } }

		/// <summary>
		/// Takes the business services from DependencyHelper, so they carry the company it holds
		/// for this request, and keeps them in the session for later requests.
		/// </summary>
		public static void ConstruirServicosPonto(AbreEmpresaResult empresa)
		{
			var calculoBiz = DependencyHelper.GetInstance<CalculoBiz>();
			buscaInfoApuracaoBiz = DependencyHelper.GetInstance<BuscaInfoApuracaoBiz>();
			filialPontoBiz = DependencyHelper.GetInstance<FilialPontoBiz>();
			sindicatoWebBiz = DependencyHelper.GetInstance<SindicatoWebBiz>();

			consultaPontoService = new ConsultaPontoService(buscaInfoApuracaoBiz, empresa, calculoBiz);
		}

		#region Delegação consulta pontos para o service
		public static MarcacoesApuradasModel ObterMarcacoes(DateTime dataInicial, DateTime dataFinal)
		{
			return consultaPontoService.ObterMarcacoes(dataInicial, dataFinal);
		}

		public static DateTime DataInicial()
		{
			return consultaPontoService.DataInicial();
		}

		public static DateTime DataFinal()
		{
			return consultaPontoService.DataFinal();
		}
		#endregion

		public static DateTime Marcar(DateTime hora)
		{
			return consultaPontoService.Marcar(hora);
		}

		public static bool FuncionarioPossuiRole(string roleName)
        {
            return RolesDoFuncionario().Contains(roleName);
        }

        /// <summary>
        /// An iterator, so nothing is read until enumeration. Each permission flag on the branch
        /// adds one role, e.g. ConsultaPonto|Endereco yields CONSULTA_PONTO then ENDERECO; with no
        /// Ponto services or no branch found it yields nothing.
        /// </summary>
        public static IEnumerable<string> RolesDoFuncionario()
        {
            Funcionario funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];

            if (filialPontoBiz != null)
            {
                FilialPonto filial = filialPontoBiz.Le(funcionario.IdFilial);
                if (filial != null)
                {
                    if (filial.PermissoesWeb.HasFlag(PermissoesWeb.ConsultaPonto))
                        yield return "CONSULTA_PONTO";
                    if (filial.PermissoesWeb.HasFlag(PermissoesWeb.DadosPessoais))
                        yield return "DADOS_PESSOAIS";
                    if (filial.PermissoesWeb.HasFlag(PermissoesWeb.Documentos))
                        yield return "DOCUMENTOS";
                    if (filial.PermissoesWeb.HasFlag(PermissoesWeb.Endereco))
                        yield return "ENDERECO";
                }
            }
        }

		/// <summary>
		/// Web punching is allowed on a date when some union listed for the branch has a period
		/// covering that date, inclusive at both ends, and the branch's flag for that union is
		/// false; each missing piece along the way returns false.
		/// </summary>
		public static bool LiberadaMarcacaoWeb(DateTime data)
		{
			if (filialPontoBiz == null)
				return false;

            Funcionario funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            if (funcionario == null)
                return false;

            FilialPonto filial = filialPontoBiz.Le(funcionario.IdFilial);
			if (filial == null)
				return false;

			if (!filial.SindicatosWeb.Any())
				return false;

			// Union ids the store cannot read are dropped; the query is lazy and runs once, at
			// ToList.
			var sindicatosWeb = filial.SindicatosWeb
				.Select(x => sindicatoWebBiz.Le(x.Key))
				.Where(x => x != null);

			var vigentes = sindicatosWeb.Where(x => x.InicioPeriodo <= data && x.FimPeriodo >= data).ToList();

			if (!vigentes.Any())
				return false;

			// Example: branch map {5: false, 7: true} with only union 7 in effect gives false;
			// with union 5 in effect it gives true.
			return vigentes.Any(x => !filial.SindicatosWeb[x.Id]);
		}
	}
}
