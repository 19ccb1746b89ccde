/*
 * Keeps, per HTTP request, one opened company and one instance of each listed business service,
 * both stored in HttpContext.Current.Items so concurrent requests do not share them.
 * GetInstance(nomeEmpresa) should run first in a request, because GetInstance<T> binds each
 * service to whatever company is stored at that moment, null included. InvalidaCache<T> sets a
 * service's entry to null so the next lookup builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ELDETEC.Radar;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Ponto.Biz;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Helpers
{
	public class DependencyHelper
	{
		private static BuscaInfoApuracaoBiz buscaInfoApuracaoBiz;
		private static CalculoBiz calculoBiz;
		private static FolhaFuncionarioBiz folhaFuncionarioBiz;
		private static EventoBiz eventoBiz;
		private static FilialBiz filialBiz;
		private static FilialFolhaBiz filialFolhaBiz;
		private static FilialPontoBiz filialPontoBiz;
		private static MunicipioBiz municipioBiz;
		private static CargoBiz cargoBiz;
		private static DepartamentoBiz departamentoBiz;
		// The company and its services belong to the request: concurrent requests of other companies have their own.
		private static AbreEmpresaResult empresa { get { return (AbreEmpresaResult)HttpContext.Current.Items["DependencyHelper.empresa"]; } set { HttpContext.Current.Items["DependencyHelper.empresa"] = value; } }
		private static ResponsavelBiz responsavelBiz;
		private static FuncionarioBiz funcionarioBiz;
		private static SindicatoWebBiz sindicatoWebBiz;

		/// <summary>
		/// Built on first use in a request from the static fields, which this class never assigns,
		/// so every entry starts null and each type's first GetInstance&lt;T&gt; creates its
		/// service.
		/// </summary>
		private static Dictionary<Type, BaseBiz> Services
		{
			get
			{
				var servicos = (Dictionary<Type, BaseBiz>)HttpContext.Current.Items["DependencyHelper.Services"];
				if (servicos == null)
					HttpContext.Current.Items["DependencyHelper.Services"] = servicos = new Dictionary<Type, BaseBiz>
					{
						{ typeof(BuscaInfoApuracaoBiz), buscaInfoApuracaoBiz },
						{ typeof(CalculoBiz), calculoBiz },
						{ typeof(FolhaFuncionarioBiz), folhaFuncionarioBiz },
						{ typeof(EventoBiz), eventoBiz },
						{ typeof(FilialBiz), filialBiz },
						{ typeof(FilialFolhaBiz), filialFolhaBiz },
						{ typeof(FilialPontoBiz), filialPontoBiz },
						{ typeof(MunicipioBiz), municipioBiz },
						{ typeof(CargoBiz), cargoBiz },
						{ typeof(DepartamentoBiz), departamentoBiz },
						{ typeof(ResponsavelBiz), responsavelBiz },
						{ typeof(FuncionarioBiz), funcionarioBiz },
						{ typeof(SindicatoWebBiz), sindicatoWebBiz }
					};
				return servicos;
			}
		}

		public static AbreEmpresaResult GetInstance(string nomeEmpresa)
		{
			// Reuses the request's company only when the name matches; asking for another name
			// replaces it, and services fetched afterwards are rebound to the new one.
			if (empresa == null || empresa.Empresa != nomeEmpresa)
			{
				empresa = new AbreEmpresaResult(nomeEmpresa, ushort.MaxValue, false);
				empresa.SetBuscarFiliaisAtivas();
			}

			return empresa;
		}

		public static T GetInstance<T>() where T : BaseBiz, new()
		{
			// Only the thirteen listed types are served; any other BaseBiz type gets null rather
			// than a new instance.
			if (!Services.ContainsKey(typeof(T)))
				return default(T);

			BaseBiz servico = Services[typeof(T)];
			if (servico == null)
			{
				servico = new T();
				servico.Empresa = empresa;
				Services[typeof(T)] = servico;
				return (T)servico;
			}

			// A cached service whose company object differs from the current one, as after
			// GetInstance switched companies, is rebound instead of rebuilt.
			if (!ReferenceEquals(servico.Empresa, empresa))
			{
				servico.Empresa = empresa;
				Services[typeof(T)] = servico;
			}

			return (T)servico;
		}

		public static void InvalidaCache<T>() where T : BaseBiz
		{
			if (Services.ContainsKey(typeof(T)))
				Services[typeof(T)] = null;
		}
	}
}
