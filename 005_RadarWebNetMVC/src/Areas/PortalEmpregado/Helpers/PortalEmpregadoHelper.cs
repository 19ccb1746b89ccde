/*
 * Front door for the employee portal's account features: restricted-area password, password
 * change, available resources, personal data and roles. Init, run with a company name, opens the
 * company through DependencyHelper and stores fresh services in the session; every other method
 * forwards to one of those session services, so Init must precede them in the session. Roles come
 * from PontoHelper and FolhaHelper combined.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using RadarWebNetMVC.Areas.PortalEmpregado.Servicos;
using ELDETEC.Radar;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Ponto;
using ELDETEC.Radar.Ponto.Biz;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Helpers
{
	public static class PortalEmpregadoHelper
	{
		// The services are the session's: built at login for its company, not shared with other users' requests.
		private static TrocarSenhaService trocarSenhaService { get { return (TrocarSenhaService)HttpContext.Current.Session["trocarSenhaService"]; } set { HttpContext.Current.Session["trocarSenhaService"] = value; } }
		private static RecursosDisponiveisService recursosDisponiveisService { get { return (RecursosDisponiveisService)HttpContext.Current.Session["recursosDisponiveisService"]; } set { HttpContext.Current.Session["recursosDisponiveisService"] = value; } }
		private static AcessoRestritoService acessoRestritoService { get { return (AcessoRestritoService)HttpContext.Current.Session["acessoRestritoService"]; } set { HttpContext.Current.Session["acessoRestritoService"] = value; } }
		private static MeusDadosService meusDadosService { get { return (MeusDadosService)HttpContext.Current.Session["meusDadosService"]; } set { HttpContext.Current.Session["meusDadosService"] = value; } }

		/// <summary>
		/// Clears this class's four services before rebuilding them; Folha and Ponto services are
		/// rebuilt only for the modules the company has.
		/// </summary>
		public static void Init(string nomeEmpresa)
		{
			DisposeServices();
			var empresa = DependencyHelper.GetInstance(nomeEmpresa);
			Construir(empresa);

			if (empresa.PossuiModulo(Modulo.Folha))
				FolhaHelper.ConstruirServicosFolha(empresa);

			if (empresa.PossuiModulo(Modulo.Ponto))
				PontoHelper.ConstruirServicosPonto(empresa);
		}

		/// <summary>
		/// acessoRestritoService and trocarSenhaService share the same FuncionarioBiz instance, the
		/// one DependencyHelper holds for this request.
		/// </summary>
		private static void Construir(AbreEmpresaResult empresa)
		{
			var funcionarioBiz = DependencyHelper.GetInstance<FuncionarioBiz>();
			var municipioBiz = DependencyHelper.GetInstance<MunicipioBiz>();

			acessoRestritoService = new AcessoRestritoService(funcionarioBiz);
			recursosDisponiveisService = new RecursosDisponiveisService(empresa);
			trocarSenhaService = new TrocarSenhaService(funcionarioBiz);
			meusDadosService = new MeusDadosService(municipioBiz);
		}

		public static bool FuncionarioPodeCadastrarAcessoRestrito()
		{
			return acessoRestritoService.FuncionarioPodeCadastrarAcessoRestrito();
		}

		public static bool RegistraSenhaRestrita(AreaRestritaModel model)
		{
			return acessoRestritoService.RegistraSenhaRestrita(model);
		}

		public static bool LogarUsuarioRestrito(LoginRestritoModel model)
		{
			return acessoRestritoService.LogarUsuarioRestrito(model);
		}

		public static IEnumerable<DefinicaoRecursoDisponivel> ObterRecursosDisponiveis()
		{
			return recursosDisponiveisService.ObterRecursosDisponiveis();
		}

		public static bool FuncionarioPossuiSenhaAcessoRestrito()
		{
			return acessoRestritoService.FuncionarioPossuiSenhaAcessoRestrito();
		}

		public static bool AlterarSenha(string senhaAtual, string novaSenha)
		{
			return trocarSenhaService.AlterarSenha(senhaAtual, novaSenha);
		}

		public static bool AlterarSenhaAcessoRestrito(string senhaAtual, string novaSenha)
		{
			return trocarSenhaService.AlterarSenhaAcessoRestrito(senhaAtual, novaSenha);
		}

		/// <summary>
		/// Short-circuits: the folha check runs only when the ponto roles lack the name.
		/// </summary>
		public static bool FuncionarioPossuiRole(string roleName)
		{
			return PontoHelper.FuncionarioPossuiRole(roleName) || FolhaHelper.FuncionarioPossuiRole(roleName);
		}

		/// <summary>
		/// Distinct keeps one copy of a role both modules grant, e.g. [A,B] and [B,C] give [A,B,C];
		/// ponto roles come first.
		/// </summary>
		public static string[] RolesDoFuncionario()
		{
			return PontoHelper.RolesDoFuncionario().Concat(FolhaHelper.RolesDoFuncionario()).Distinct().ToArray();
		}

		public static DadosPessoaisModel BuscarDadosPessoais()
		{
			return meusDadosService.BuscarDadosPessoais();
		}

		public static DocumentosModel BuscarDocumentos()
		{
			return meusDadosService.BuscarDocumentos();
		}

		public static EnderecoModel BuscarEndereco()
		{
			return meusDadosService.BuscarEndereco();
		}

		public static IEnumerable<DependenteModel> BuscarDependentes()
		{
			return meusDadosService.BuscarDependentes();
		}

		/// <summary>
		/// Only drops the references held in the session; the services get no other cleanup call
		/// here.
		/// </summary>
		private static void DisposeServices()
		{
			acessoRestritoService = null;
			recursosDisponiveisService = null;
			trocarSenhaService = null;
			meusDadosService = null;
		}
	}
}
