/*
 * Exercises portal login, logout, menu, personal data, password change and the restricted area,
 * then calls the authorization and action filters directly. Entra simulates a login: it opens a
 * new request, posts the login form and then authenticates the request's user. Other test classes
 * reuse it for that. AntesDaAcao and Autoriza run one filter against a built context and return
 * what the user would get. This lets the tests check redirects and views without running the MVC
 * pipeline. Tests that hold a context or controller across logins do so because each Entra
 * replaces the current request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ELDETEC.Radar.Objetos;
using RadarWebNetMVC.Areas.PortalEmpregado;
using RadarWebNetMVC.Areas.PortalEmpregado.Controllers;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using RadarWebNetMVC.Atributos;
using RadarWebNetMVC.Helpers;
using Xunit;

namespace RadarWebNetMVC.Tests
{
    /// <summary>
    /// Log in and out, menu, my data, password change, restricted area; then the filters and roles.
    /// </summary>
    public class PortalTests
    {
        public PortalTests()
        {
            Ambiente.Prepara();
        }

        /// <summary>
        /// Logs in to the given company and returns the login action's result: a redirect on
        /// success or a view with an error. The user is authenticated even when the password is
        /// wrong, so tests read the session to see whether the login really worked.
        /// </summary>
        internal static ActionResult Entra(uint codigo, string senha, string empresa = "EMP1")
        {
            Ambiente.NovaRequisicao();
            var resultado = Ambiente.Controlador(new LoginController()).Index(new LogOnModel { Empresa = empresa, Codigo = codigo, Senha = senha });
            // The login action only sets cookies; the current request's user is set here so
            // filters and role checks see an authenticated name.
            Ambiente.Autentica(codigo.ToString());
            return resultado;
        }

        private static object Sessao(string chave)
        {
            return HttpContext.Current.Session[chave];
        }

        private static string Erro(ViewResult resultado)
        {
            // Single makes the helper fail unless there is exactly one error under the empty key.
            return resultado.ViewData.ModelState[""].Errors.Single().ErrorMessage;
        }

        /// <summary>
        /// What the user gets: the filter's result, set before the action, or else the action's.
        /// </summary>
        internal static ActionResult AntesDaAcao(ActionFilterAttribute filtro, Controller controlador, ActionResult resultado)
        {
            // The filter runs against the controller's first canonical action with no action
            // parameters.
            var acao = new ReflectedControllerDescriptor(controlador.GetType()).GetCanonicalActions().First();
            var contexto = new ActionExecutingContext(controlador.ControllerContext, acao, new Dictionary<string, object>());
            filtro.OnActionExecuting(contexto);
            // A filter that lets the request through leaves Result null, so the action's own
            // result is returned.
            return contexto.Result ?? resultado;
        }

        [Fact]
        public void RaizLevaAoLoginDoPortal()
        {
            var resultado = (RedirectToRouteResult)new RadarWebNetMVC.Controllers.HomeController().Index();

            Assert.Equal("Login", resultado.RouteValues["controller"]);
            Assert.Equal("PortalEmpregado", resultado.RouteValues["area"]);
        }

        [Fact]
        public void PaginaDeLoginListaAsEmpresasDoPontoEPreencheOCodigoDoCookie()
        {
            // The login page reads a "login" cookie from the request to prefill the company and
            // employee code.
            Ambiente.NovaRequisicao();
            var cookie = new HttpCookie("login");
            cookie.Values["Empresa"] = "EMP1";
            cookie.Values["Codigo"] = "2";
            HttpContext.Current.Request.Cookies.Add(cookie);

            var resultado = (ViewResult)Ambiente.Controlador(new LoginController()).Index();

            // The session lists only EMP1 as an installed company, even though EMP2 is used
            // elsewhere in the tests.
            Assert.Equal(new List<string> { "EMP1" }, Sessao("EmpresasInstaladas"));
            Assert.Equal(2u, ((LogOnModel)resultado.Model).Codigo);
        }

        [Fact]
        public void LoginCertoAbreOPortalEErradoMostraAMensagem()
        {
            var certo = (RedirectToRouteResult)Entra(1, "1234");

            Assert.Equal("Home", certo.RouteValues["controller"]);
            Assert.Equal("Ana", ((Funcionario)Sessao("funcionario")).Nome);
            Assert.Equal("EMP1", Sessao("Empresa"));
            // A successful login sets the forms-authentication cookie and a "login" cookie that
            // remembers the employee code for the next visit.
            Assert.NotNull(HttpContext.Current.Response.Cookies[FormsAuthentication.FormsCookieName].Value);
            Assert.Equal("1", HttpContext.Current.Response.Cookies["login"].Values["Codigo"]);

            Assert.Equal("Código ou senha inválidos.", Erro((ViewResult)Entra(1, "errada")));
            // After a wrong password the session holds no employee, so a failed login does not
            // keep the previous user.
            Assert.Null(Sessao("funcionario"));
        }

        [Fact]
        public void SairDescartaASessaoEVoltaAoLogin()
        {
            Entra(1, "1234");
            // The context is captured first so the assertions check the request that logged out.
            var contexto = HttpContext.Current;
            Ambiente.Controlador(new LoginController()).Logout();

            Assert.Null(contexto.Session["funcionario"]);
            // The auth cookie is expired, not removed, so the browser discards it.
            Assert.True(contexto.Response.Cookies[FormsAuthentication.FormsCookieName].Expires < System.DateTime.Now);
            Assert.NotNull(contexto.Response.RedirectLocation);
        }

        [Fact]
        public void MenuMostraSoOQueAFilialDoEmpregadoLibera()
        {
            Entra(1, "1234");
            var menuAna = ((IEnumerable<DefinicaoRecursoDisponivel>)Sessao("RecursosDisponiveis")).Select(d => d.Descricao).ToArray();
            Entra(2, "abcd");
            var menuBruno = ((IEnumerable<DefinicaoRecursoDisponivel>)Sessao("RecursosDisponiveis")).Select(d => d.Descricao).ToArray();

            // The menu order is fixed. Employee 1 gets every item, while employee 2's branch
            // allows only personal data and the password change.
            Assert.Equal(new[] { "Consulta de Ponto", "Marcação", "Recibo", "Comprovante de Rendimentos", "Dados Pessoais", "Documentos", "Endereço", "Trocar Senha" }, menuAna);
            Assert.Equal(new[] { "Dados Pessoais", "Trocar Senha" }, menuBruno);
        }

        [Fact]
        public void MeusDadosMostraDadosPessoaisEDependentes()
        {
            Entra(1, "1234");
            var controlador = Ambiente.Controlador(new MeusDadosController());

            var dados = (DadosPessoaisModel)controlador.DadosPessoais().Model;
            var dependentes = (IEnumerable<DependenteModel>)controlador.Dependentes().Model;

            Assert.Equal("Ana", dados.Nome);
            Assert.Equal("Joinville", dados.Naturalidade);
            // The birth date comes out formatted as dd/MM/yyyy.
            Assert.Equal("15/07/1990", dados.Nascimento);
            Assert.Equal("Clara", dependentes.Single().Nome);
        }

        [Fact]
        public void TrocarSenhaRecusaASenhaAtualErradaEGravaANova()
        {
            Entra(1, "1234");
            var controlador = Ambiente.Controlador(new TrocarSenhaController());

            var errada = controlador.Index(new TrocarSenhaModel { SenhaAtual = "x", NovaSenha = "nova1", ConfirmaSenha = "nova1" });
            Assert.Equal("Senha atual incorreta.", Erro(errada));

            // A new controller starts without the model error from the failed attempt.
            controlador = Ambiente.Controlador(new TrocarSenhaController());
            controlador.Index(new TrocarSenhaModel { SenhaAtual = "1234", NovaSenha = "nova1", ConfirmaSenha = "nova1" });
            Assert.Equal("Senha alterado com sucesso.", controlador.TempData["MensagemSucesso"]);
            var empresa = new ELDETEC.Radar.AbreEmpresaResult("EMP1", 0, false);
            // After the change the old password fails and the new one works, so the new password
            // was saved to the employee's store.
            Assert.Null(ControleUsuarioHelper.FazerLogin(empresa, 1, "1234"));
            Assert.NotNull(ControleUsuarioHelper.FazerLogin(empresa, 1, "nova1"));
        }

        [Fact]
        public void AreaRestritaPedeCadastroDepoisASenhaEAbreComACerta()
        {
            const string pagina = "http://localhost/PortalEmpregado/MeusDados/Endereco";
            Entra(1, "1234");
            var dados = Ambiente.Controlador(new MeusDadosController());
            // Before any registration, the restricted-area filter shows the first-registration
            // view instead of the page.
            Assert.Equal("~/Areas/PortalEmpregado/Views/AreaRestrita/PrimeiroCadastro.cshtml",
                ((ViewResult)AntesDaAcao(new AreaRestritaAttribute(), dados, dados.Endereco())).ViewName);

            // The second argument is the page the user asked for; once registered, the controller
            // redirects back to it.
            var cadastro = Ambiente.Controlador(new AreaRestritaController(), pagina)
                .Index(new AreaRestritaModel { Cpf = "123.456.789/09", RG = "4.123", Senha = "abc12345" });
            Assert.Equal(pagina, ((RedirectResult)cadastro).Url);
            var endereco = dados.Endereco();
            // In the same session the filter now lets the action through, so the result is the
            // action's own object.
            Assert.Same(endereco, AntesDaAcao(new AreaRestritaAttribute(), dados, endereco));

            // A new login starts a new session. With the registration saved, the filter now asks
            // for the restricted password instead of registration.
            Entra(1, "1234");
            dados = Ambiente.Controlador(new MeusDadosController());
            Assert.Equal("~/Areas/PortalEmpregado/Views/AreaRestrita/Login.cshtml",
                ((ViewResult)AntesDaAcao(new AreaRestritaAttribute(), dados, dados.Endereco())).ViewName);
            var restrito = Ambiente.Controlador(new AreaRestritaController(), pagina);
            Assert.Equal("Dados incorretos", Erro((ViewResult)restrito.Login(new LoginRestritoModel { Cpf = "123.456.789/09", Senha = "errada1" })));
            Assert.Equal(pagina, ((RedirectResult)restrito.Login(new LoginRestritoModel { Cpf = "123.456.789/09", Senha = "abc12345" })).Url);
            // The right CPF and password set the session flag that the restricted-area filter
            // checks.
            Assert.Equal(true, Sessao("acessoRestrito"));
        }

        [Fact]
        public void ReciboNaoSaiPorEmailSemOLoginDaAreaRestrita()
        {
            Entra(1, "1234");

            // Without a restricted-area login, the filter answers the POST with the registration
            // view and the action does not run, so it writes no "email" cookie.
            var resultado = (ViewResult)Ambiente.Executa(Ambiente.Controlador(new ReciboController(), null, "POST"), "EnviarEmail");

            Assert.Equal("~/Areas/PortalEmpregado/Views/AreaRestrita/PrimeiroCadastro.cshtml", resultado.ViewName);
            Assert.DoesNotContain("email", HttpContext.Current.Response.Cookies.AllKeys);
        }

        [Fact]
        public void EmpregadosDeEmpresasDiferentesTemCadaUmOsServicosDaSua()
        {
            var eva = new Funcionario { Id = 1, Codigo = 1, Nome = "Eva" };
            eva.SetNewPassword("5555");
            // EMP2 gets an employee with the same id and code but a different password, so the
            // tests can see whose record a change reaches.
            Ambiente.Grava(new ELDETEC.Radar.AbreEmpresaResult("EMP2", 0, false), new List<Funcionario> { eva }, "Funcionario");
            Entra(1, "1234");
            var sessaoAna = HttpContext.Current;
            Entra(1, "5555", "EMP2");

            // Goes back to the first company's session, so the password change must go to EMP1's
            // employee and leave EMP2's untouched.
            Ambiente.NovaRequisicao(sessaoAna);
            Ambiente.Controlador(new TrocarSenhaController()).Index(new TrocarSenhaModel { SenhaAtual = "1234", NovaSenha = "nova1", ConfirmaSenha = "nova1" });

            Assert.NotNull(ControleUsuarioHelper.FazerLogin(new ELDETEC.Radar.AbreEmpresaResult("EMP1", 0, false), 1, "nova1"));
            Assert.NotNull(ControleUsuarioHelper.FazerLogin(new ELDETEC.Radar.AbreEmpresaResult("EMP2", 0, false), 1, "5555"));
        }

        [Fact]
        public void AreaRestritaRecusaEmpregadoSemCpfERg()
        {
            Entra(2, "abcd");

            var resultado = Ambiente.Controlador(new AreaRestritaController()).Index();

            // Employee 2 has no CPF or RG, so the restricted area refuses it with a message
            // instead of a form.
            Assert.Equal("Não é possível utilizar a Área restrita por funcionários sem CPF/RG cadastrados.", resultado.ViewBag.ErroSemDocumentos);
        }

        [Fact]
        public void PapeisSaoOsDasFiliaisDeFolhaEPontoSemRepeticao()
        {
            Entra(1, "1234");
            var papeisAna = new FuncionarioRoleProvider().GetRolesForUser("1");
            Entra(2, "abcd");
            var papeisBruno = new FuncionarioRoleProvider().GetRolesForUser("2");

            // The roles are compared sorted, because only the set matters. The next assertion
            // checks that a role shared by several branches appears once.
            Assert.Equal(new[] { "COMPROVANTE_RENDIMENTOS", "CONSULTA_PONTO", "DADOS_PESSOAIS", "DEPENDENTES", "DOCUMENTOS", "ENDERECO", "RECIBO_PAGAMENTO" }, papeisAna.OrderBy(p => p));
            Assert.Equal(papeisAna.Distinct().Count(), papeisAna.Length);
            Assert.Equal(new[] { "DADOS_PESSOAIS" }, papeisBruno);
        }

        [Fact]
        public void AutorizacaoPorPapelELoginAntesDasPaginas()
        {
            // Takes only the attribute whose type is exactly AuthorizeAttribute, leaving out
            // subclasses such as the login filter on the same controller.
            var porPapel = typeof(ReciboController).GetCustomAttributes(typeof(AuthorizeAttribute), true).Single(a => a.GetType() == typeof(AuthorizeAttribute));
            Entra(2, "abcd");
            // Employee 2 lacks the payslip role, so authorization fails with a 401 result.
            Assert.IsType<HttpUnauthorizedResult>(Autoriza((AuthorizeAttribute)porPapel));
            Entra(1, "1234");
            // A null result means authorization passed for employee 1.
            Assert.Null(Autoriza((AuthorizeAttribute)porPapel));

            Ambiente.NovaRequisicao();
            // An identity with an empty name is not authenticated, so the portal's own
            // authorization filter must redirect to Login.
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(""), null);
            Assert.Equal("Login", ((RedirectToRouteResult)Autoriza(new ControllerAutorizadoAttribute())).RouteValues["controller"]);
        }

        private static ActionResult Autoriza(AuthorizeAttribute filtro)
        {
            // Runs the filter against HomeController's first action; the filter sets Result only
            // when it refuses the request.
            var controlador = Ambiente.Controlador(new HomeController());
            var acao = new ReflectedControllerDescriptor(typeof(HomeController)).GetCanonicalActions().First();
            var contexto = new AuthorizationContext(controlador.ControllerContext, acao);
            filtro.OnAuthorization(contexto);
            return contexto.Result;
        }

        [Fact]
        public void SessaoEModuloNecessariosLevamAoLogin()
        {
            // A fresh request has no employee in session, so the session filter redirects.
            Ambiente.NovaRequisicao();
            var controlador = Ambiente.Controlador(new HomeController());
            var pagina = new ViewResult();
            Assert.IsType<RedirectToRouteResult>(AntesDaAcao(new SessionValidAttribute(), controlador, pagina));

            Entra(1, "1234");
            controlador = Ambiente.Controlador(new HomeController());
            Assert.Same(pagina, AntesDaAcao(new SessionValidAttribute(), controlador, pagina));
            // EMP1 has the Ponto module, so the module filter passes the page through unchanged.
            Assert.Same(pagina, AntesDaAcao(new ModuloNecessarioAttribute(ELDETEC.Radar.Modulo.Ponto), controlador, pagina));
            HttpContext.Current.Session["Empresa"] = "EMP2";
            // Pointing the session at EMP2, which has no Ponto module here, makes the same filter
            // redirect.
            Assert.IsType<RedirectToRouteResult>(AntesDaAcao(new ModuloNecessarioAttribute(ELDETEC.Radar.Modulo.Ponto), controlador, pagina));
        }
    }
}
