using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ELDETEC.Helpers;
using ELDETEC.Objetos;
using ELDETEC.Radar;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Ponto;
using ELDETEC.Radar.Ponto.Objetos;
using Microsoft.Win32;
using RadarWebNetMVC.Atributos;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RadarWebNetMVC.Tests
{
    /// <summary>
    /// A installation in a temporary folder (registry key through MONO_REGISTRY_PATH) and a request
    /// with its own session, as the web server would hand them to the controllers.
    /// </summary>
    public static class Ambiente
    {
        public static readonly string Instalacao;

        static Ambiente()
        {
            var raiz = Path.Combine(Path.GetTempPath(), "radar005-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(raiz, "registro"));
            Instalacao = Path.Combine(raiz, "instalacao");
            using (var chave = Registry.LocalMachine.CreateSubKey(RadarInstalacao.ChaveRegistro))
                chave.SetValue("Path", Instalacao);
            // System.Web reads its configuration as an application at the root of a folder of its own
            // (outside a web server it finds only the machine-wide settings).
            Directory.CreateDirectory(Path.Combine(raiz, "web"));
            AppDomain.CurrentDomain.SetData(".appPath", Path.Combine(raiz, "web") + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // XmlSerializer reads its settings once; outside a web server that must happen before
            // HttpContext.Current is set, or it asks the web configuration.
            new System.Xml.Serialization.XmlSerializer(typeof(List<Funcionario>)).Deserialize(new StringReader("<ArrayOfFuncionario />"));
        }

        /// <summary>
        /// EMP1 (Folha, Ponto): employees 1 and 3 in branch 1 (everything allowed), employee 2 in branch 2
        /// (only personal data, web marking blocked, no CPF/RG). EMP2: Folha only.
        /// </summary>
        public static void Prepara()
        {
            if (Directory.Exists(Instalacao))
                Directory.Delete(Instalacao, true);
            var emp1 = new AbreEmpresaResult("EMP1", 0, false);
            Grava(emp1, new List<Modulo> { Modulo.Folha, Modulo.Ponto }, "Modulos");
            Grava(new AbreEmpresaResult("EMP2", 0, false), new List<Modulo> { Modulo.Folha }, "Modulos");
            ArquivoXmlHelper.Grava(Path.Combine(Instalacao, "Municipio.xml"), new List<Municipio> { new Municipio { Id = 10, Nome = "Joinville", UF = "SC" } });

            var ana = new Funcionario { Id = 1, Codigo = 1, Nome = "Ana", IdFilial = 1, CPF = "123.456.789/09", RG = new RG { Numero = "4.123" }, IdLocalNascimento = 10, DataNascimento = new DateTime(1990, 7, 15) };
            var bruno = new Funcionario { Id = 2, Codigo = 2, Nome = "Bruno", IdFilial = 2 };
            var carla = new Funcionario { Id = 3, Codigo = 3, Nome = "Carla", IdFilial = 1 };
            ana.SetNewPassword("1234");
            bruno.SetNewPassword("abcd");
            carla.SetNewPassword("9999");
            Grava(emp1, new List<Funcionario> { ana, bruno, carla }, "Funcionario");
            Grava(emp1, new List<FilialFolha>
            {
                new FilialFolha { Id = 1, LiberadoComprovante = true, LiberadoRecibo = true, LiberadoDadosPessoais = true, LiberadoDocumentos = true, LiberadoEndereco = true, LiberadoDependentes = true },
                new FilialFolha { Id = 2 }
            }, "FilialFolha");
            var sindicato = new List<SindicatoWebFilial> { new SindicatoWebFilial { IdSindicato = 1 } };
            Grava(emp1, new List<FilialPonto>
            {
                new FilialPonto { Id = 1, PermissoesWeb = PermissoesWeb.ConsultaPonto | PermissoesWeb.DadosPessoais | PermissoesWeb.Documentos | PermissoesWeb.Endereco, Sindicatos = sindicato },
                new FilialPonto { Id = 2, PermissoesWeb = PermissoesWeb.DadosPessoais, Sindicatos = new List<SindicatoWebFilial> { new SindicatoWebFilial { IdSindicato = 1, Bloqueado = true } } }
            }, "FilialPonto");
            Grava(emp1, new List<SindicatoWeb> { new SindicatoWeb { Id = 1, InicioPeriodo = DateTime.Now.AddDays(-1), FimPeriodo = DateTime.Now.AddDays(1) } }, "SindicatoWeb");
            Grava(emp1, new List<FuncionarioFolhaInformacaoAdicional>
            {
                new FuncionarioFolhaInformacaoAdicional { IdFuncionario = 1, Dependentes = new List<Dependente> { new Dependente { Nome = "Clara", IdMunicipio = 10 } } }
            }, "FuncionarioFolhaInformacaoAdicional");
        }

        public static void Grava<T>(AbreEmpresaResult empresa, T dados, string registro)
        {
            ArquivoXmlHelper.Grava(Path.Combine(Instalacao, "Empresas", empresa.Empresa, registro + ".xml"), dados);
        }

        /// <summary>
        /// A new request with an empty session (or the session of an earlier request), as HttpContext.Current.
        /// </summary>
        public static HttpContext NovaRequisicao(HttpContext mesmaSessao = null)
        {
            var contexto = new HttpContext(new HttpRequest("", "http://localhost/PortalEmpregado", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(contexto, mesmaSessao != null ? SessionStateUtility.GetHttpSessionStateFromContext(mesmaSessao) : new HttpSessionStateContainer("sessao", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = contexto;
            return contexto;
        }

        /// <summary>
        /// The controller joined to the current request (with the Referer a browser sends and the HTTP method).
        /// </summary>
        public static T Controlador<T>(T controlador, string referer = null, string metodo = "GET") where T : Controller
        {
            controlador.ControllerContext = new ControllerContext(new Contexto(HttpContext.Current, referer, metodo), new RouteData(), controlador);
            return controlador;
        }

        /// <summary>
        /// Runs the action as MVC does (chosen by the HTTP method, its filters around it) and gives its
        /// result unexecuted; null when no action of that name answers the method.
        /// </summary>
        public static ActionResult Executa(Controller controlador, string acao)
        {
            var invocador = new Invocador();
            return invocador.InvokeAction(controlador.ControllerContext, acao) ? invocador.Resultado : null;
        }

        private class Invocador : ControllerActionInvoker
        {
            public ActionResult Resultado;

            protected override void InvokeActionResult(ControllerContext controllerContext, ActionResult actionResult)
            {
                Resultado = actionResult;
            }
        }

        /// <summary>
        /// The logged-in user whose roles come from the portal's role provider (Web.config's role
        /// manager), as RolePrincipal asks it.
        /// </summary>
        public static void Autentica(string codigo)
        {
            HttpContext.Current.User = new Usuario(codigo);
        }

        private class Usuario : IPrincipal
        {
            private readonly string codigo;

            public Usuario(string codigo)
            {
                this.codigo = codigo;
            }

            public IIdentity Identity
            {
                get { return new GenericIdentity(codigo, "Forms"); }
            }

            public bool IsInRole(string role)
            {
                return Array.IndexOf(new FuncionarioRoleProvider().GetRolesForUser(codigo), role) >= 0;
            }
        }

        private class Contexto : HttpContextWrapper
        {
            private readonly HttpRequestBase requisicao;

            public Contexto(HttpContext contexto, string referer, string metodo) : base(contexto)
            {
                requisicao = new Requisicao(contexto.Request, referer, metodo);
            }

            public override HttpRequestBase Request
            {
                get { return requisicao; }
            }
        }

        private class Requisicao : HttpRequestWrapper
        {
            private readonly string referer;
            private readonly string metodo;

            public Requisicao(HttpRequest requisicao, string referer, string metodo) : base(requisicao)
            {
                this.referer = referer;
                this.metodo = metodo;
            }

            public override string HttpMethod
            {
                get { return metodo; }
            }

            public override Uri UrlReferrer
            {
                get { return referer == null ? null : new Uri(referer); }
            }
        }
    }
}
