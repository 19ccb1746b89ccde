/*
 * Checks time-clock queries and markings through the portal, the kiosk and the marking service,
 * plus the rule that decides whether web marking is open. The constructor resets the environment
 * and writes one calculation whose clock period runs from three days ago to three days ahead.
 * Markings are read back from the company's Marcacao.xml after each action, so a result counts
 * only when something was written to that file. Employees log in through the portal helper. The
 * kiosk instead takes the company, code and password on every request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using ELDETEC.Radar;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Ponto.Biz;
using ELDETEC.Radar.Ponto.Objetos;
using RadarWebNetMVC.Areas.PortalEmpregado.Controllers;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using RadarWebNetMVC.Areas.PortalEmpregado.Servicos;
using RadarWebNetMVC.Areas.QuiosqueMarcacao.Models;
using Xunit;
using Quiosque = RadarWebNetMVC.Areas.QuiosqueMarcacao.Controllers.HomeController;

namespace RadarWebNetMVC.Tests
{
    /// <summary>
    /// Time-clock query, web marking, the kiosk, and the web-marking window.
    /// </summary>
    public class PontoTests
    {
        private static readonly AbreEmpresaResult Emp1 = new AbreEmpresaResult("EMP1", 0, false);

        public PontoTests()
        {
            Ambiente.Prepara();
            // The clock period spans today - 3 to today + 3, which the query page shows as its
            // default range.
            Ambiente.Grava(Emp1, new List<Calculo> { new Calculo { Id = 1, InicioPonto = DateTime.Today.AddDays(-3), FinalPonto = DateTime.Today.AddDays(3) } }, "Calculo");
        }

        /// <summary>
        /// Reads back every marking stored for the company, from all employees.
        /// </summary>
        private static List<Marcacao> Marcacoes()
        {
            return ELDETEC.Helpers.ArquivoXmlHelper.LeLista<Marcacao>(Emp1.GetArquivo("Marcacao.xml"));
        }

        /// <summary>
        /// Writes one collective-agreement record whose period decides when web marking is open.
        /// </summary>
        private static void Convencao(DateTime inicio, DateTime fim)
        {
            Ambiente.Grava(Emp1, new List<SindicatoWeb> { new SindicatoWeb { Id = 1, InicioPeriodo = inicio, FimPeriodo = fim } }, "SindicatoWeb");
        }

        [Fact]
        public void ConsultaDePontoMostraOPeriodoAtualEAsMarcacoesDeCadaDia()
        {
            // The markings are stored out of order and include another employee, to show that the
            // query sorts them by time and filters them by employee.
            Ambiente.Grava(Emp1, new List<Marcacao>
            {
                new Marcacao { IdFuncionario = 1, Data = DateTime.Today.AddDays(-1).AddHours(17) },
                new Marcacao { IdFuncionario = 1, Data = DateTime.Today.AddDays(-1).AddHours(8) },
                new Marcacao { IdFuncionario = 2, Data = DateTime.Today.AddDays(-1).AddHours(9) }
            }, "Marcacao");
            PortalTests.Entra(1, "1234");
            var controlador = Ambiente.Controlador(new ConsultaPontoController());

            var periodo = (ConsultaPontoModel)controlador.Index().Model;
            // Queries from yesterday up to the period's last day (today + 3), which is 5 days,
            // each with its own row.
            var resultado = controlador.Index(new ConsultaPontoModel { DataInicial = DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy"), DataFinal = periodo.DataFinal });
            var dias = ((MarcacoesApuradasModel)resultado.ViewBag.Marcacoes).Marcacoes.ToList();

            Assert.Equal(DateTime.Today.AddDays(-3).ToString("dd/MM/yyyy"), periodo.DataInicial);
            Assert.Equal(5, dias.Count);
            // Yesterday's row lists 08:00 before 17:00 even though 17:00 was stored first.
            // Employee 2's 09:00 is not there.
            Assert.Equal("08:00 17:00", dias[0].Marcacoes);

            // An end date earlier than the start date is rejected with a model error under the
            // empty key.
            var invalido = Ambiente.Controlador(new ConsultaPontoController()).Index(new ConsultaPontoModel { DataInicial = periodo.DataFinal, DataFinal = periodo.DataInicial });
            Assert.Equal("Período inválido", invalido.ViewData.ModelState[""].Errors.Single().ErrorMessage);
        }

        [Fact]
        public void MarcacaoWebGravaAHoraEEsperaUmMinutoParaAProxima()
        {
            PortalTests.Entra(1, "1234");

            // The request defaults to a method other than POST, and the test expects no result and
            // nothing recorded.
            Assert.Null(Ambiente.Executa(Ambiente.Controlador(new MarcacaoController()), "Marcar"));
            Assert.Empty(Marcacoes());
            // Passing "POST" gives a request that the Marcar action accepts.
            var marcou = Ambiente.Controlador(new MarcacaoController(), null, "POST");
            Ambiente.Executa(marcou, "Marcar");
            var repetiu = Ambiente.Controlador(new MarcacaoController());
            // Calling the action directly, less than a minute after the first marking, must give
            // the wait-a-minute error.
            repetiu.Marcar();

            Assert.Equal("Marcação realizada com sucesso.", marcou.TempData["MensagemSucesso"]);
            Assert.Equal(TipoMarcacao.Automatica, Marcacoes().Single(m => m.IdFuncionario == 1).Tipo);
            // The stored time is expected to have zero seconds, so markings are kept to the whole
            // minute.
            Assert.Equal(0, Marcacoes().Single().Data.Second);
            Assert.Equal("Erro ao marcar hora. (Espere 1 minuto antes de fazer outra marcação.)", repetiu.ViewData.ModelState[""].Errors.Single().ErrorMessage);
        }

        [Fact]
        public void MarcacaoWebRecusadaLevaAoLoginQuandoAConvencaoNaoPermite()
        {
            PortalTests.Entra(2, "abcd");
            var controlador = Ambiente.Controlador(new MarcacaoController());

            // Employee 2's agreement does not allow web marking, so the filter replaces the
            // action's result with a redirect to Login.
            var resultado = PortalTests.AntesDaAcao(new RadarWebNetMVC.Atributos.VerificaConvencaoColetivaAttribute(), controlador, controlador.Index());

            Assert.Equal("Login", ((RedirectToRouteResult)resultado).RouteValues["controller"]);
        }

        [Fact]
        public void MarcarNaoRodaQuandoAConvencaoOModuloOuASessaoBarram()
        {
            PortalTests.Entra(2, "abcd");
            var bruno = Ambiente.Controlador(new MarcacaoController(), null, "POST");
            // Employee 2 is blocked by the agreement before the action runs.
            var bloqueado = Ambiente.Executa(bruno, "Marcar");
            PortalTests.Entra(1, "1234");
            // Moving employee 1's session to EMP2 makes the module check fail, because EMP2 has no
            // Ponto module written here.
            HttpContext.Current.Session["Empresa"] = "EMP2";
            var ana = Ambiente.Controlador(new MarcacaoController(), null, "POST");
            var semPonto = Ambiente.Executa(ana, "Marcar");
            // A fresh request that is authenticated but has no login session; the POST must still
            // be redirected.
            Ambiente.NovaRequisicao();
            Ambiente.Autentica("1");
            var semSessao = Ambiente.Controlador(new TrocarSenhaController(), null, "POST");

            Assert.Equal("Login", ((RedirectToRouteResult)bloqueado).RouteValues["controller"]);
            Assert.Equal("Login", ((RedirectToRouteResult)semPonto).RouteValues["controller"]);
            Assert.IsType<RedirectToRouteResult>(Ambiente.Executa(semSessao, "Index"));
            Assert.Empty(Marcacoes());
            // An action that ran leaves its success message or its error.
            Assert.All(new Controller[] { bruno, ana, semSessao }, c => Assert.True(c.TempData.Count == 0 && !c.ModelState.ContainsKey("")));
        }

        [Fact]
        public void MarcacoesAoMesmoTempoDeEmpregadosDiferentesSaoTodasGravadas()
        {
            // One service instance is shared by all threads, so any lost update between writes to
            // the markings file shows up in the count.
            var servico = new ConsultaPontoService(new BuscaInfoApuracaoBiz { Empresa = Emp1 }, Emp1, new CalculoBiz { Empresa = Emp1 });
            // The barrier releases all 8 threads together, so their markings hit the same file at
            // the same time.
            var juntos = new Barrier(8);
            var empregados = Enumerable.Range(100, 8).Select(id => new Thread(() =>
            {
                // Each thread sets up its own request with a distinct employee id, from 100 to
                // 107, so the one-minute rule cannot reject any of them.
                Ambiente.NovaRequisicao().Session["funcionario"] = new Funcionario { Id = (uint)id };
                juntos.SignalAndWait();
                // Exceptions are swallowed so that a failure shows up only as a missing marking in
                // the count below.
                try { servico.Marcar(DateTime.Now); } catch (Exception) { }
            })).ToList();
            empregados.ForEach(t => t.Start());
            empregados.ForEach(t => t.Join());

            Assert.Equal(8, Marcacoes().Count);
        }

        [Fact]
        public void OMesmoEmpregadoEmOutraEmpresaMarcaNoMesmoMinuto()
        {
            // The same employee id exists in both companies, and EMP2 gets the Ponto module so
            // that marking is allowed there.
            var emp2 = new AbreEmpresaResult("EMP2", 0, false);
            var dora = new Funcionario { Id = 9, Codigo = 9, Nome = "Dora" };
            dora.SetNewPassword("9");
            Ambiente.Grava(Emp1, new List<Funcionario> { dora }, "Funcionario");
            Ambiente.Grava(emp2, new List<Funcionario> { dora }, "Funcionario");
            Ambiente.Grava(emp2, new List<Modulo> { Modulo.Ponto }, "Modulos");

            PortalTests.Entra(9, "9");
            PontoHelper.Marcar(DateTime.Now);
            PortalTests.Entra(9, "9", "EMP2");
            // A second marking in the same minute, now in EMP2, must succeed: the one-minute wait
            // is expected to apply within one company only.
            PontoHelper.Marcar(DateTime.Now);

            Assert.Single(ELDETEC.Helpers.ArquivoXmlHelper.LeLista<Marcacao>(emp2.GetArquivo("Marcacao.xml")));
        }

        [Fact]
        public void QuiosqueMarcaComCodigoESenhaCertosERecusaOsOutros()
        {
            // Each kiosk request starts from a fresh request, so no login from an earlier request
            // affects it.
            Ambiente.NovaRequisicao();
            var errado = Ambiente.Controlador(new Quiosque()).Index(new UsuarioViewModel { Empresa = "EMP1", Codigo = 1, Senha = "x" });
            Ambiente.NovaRequisicao();
            var bloqueado = Ambiente.Controlador(new Quiosque()).Index(new UsuarioViewModel { Empresa = "EMP1", Codigo = 2, Senha = "abcd" });
            Ambiente.NovaRequisicao();
            var certo = Ambiente.Controlador(new Quiosque());
            certo.Index(new UsuarioViewModel { Empresa = "EMP1", Codigo = 3, Senha = "9999" });

            Assert.Equal("Código ou senha inválidos.", errado.ViewData.ModelState[""].Errors.Single().ErrorMessage);
            // Employee 2 has the right password but is not allowed alternative time registration,
            // so the error is different from the bad-password one.
            Assert.Equal("Registro alternativo de ponto não autorizado.", bloqueado.ViewData.ModelState[""].Errors.Single().ErrorMessage);
            Assert.Equal("Marcação realizada com sucesso.", certo.TempData["MensagemSucesso"]);
            // Only employee 3's marking is stored, so neither rejected attempt wrote anything.
            Assert.Equal(new uint[] { 3 }, Marcacoes().Select(m => m.IdFuncionario));
        }

        [Fact]
        public void MarcacaoWebSoDentroDoPeriodoDeUmaConvencaoQueNaoBloqueia()
        {
            PortalTests.Entra(1, "1234");
            var agora = DateTime.Now;

            // With no agreement record, web marking is open.
            Assert.True(PontoHelper.LiberadaMarcacaoWeb(agora));
            Convencao(agora.AddDays(-10), agora.AddDays(-1));
            // An agreement period that ended yesterday closes web marking.
            Assert.False(PontoHelper.LiberadaMarcacaoWeb(agora));
            // A period that starts at this exact moment counts, so the start bound is inclusive.
            Convencao(agora, agora.AddDays(1));
            Assert.True(PontoHelper.LiberadaMarcacaoWeb(agora));

            PortalTests.Entra(2, "abcd");
            // For employee 2 web marking stays closed even while the agreement period covers the
            // moment.
            Assert.False(PontoHelper.LiberadaMarcacaoWeb(agora));
        }
    }
}
