/*
 * Builds one company's payroll data with dates relative to today, logs employee 1 into the portal,
 * and checks what the payslip and income-statement controllers show and send. The constructor runs
 * before every test. It writes four payroll calculations of different types that all share one set
 * of totals and events. So each test can tell the payroll types apart only by the calculation id
 * it asks for. E-mail tests point the installation's mail account at a local aiosmtpd process and
 * read the mail it receives from a maildir folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web.Mvc;
using ELDETEC;
using ELDETEC.Objetos;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using RadarWebNetMVC.Areas.PortalEmpregado.Controllers;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using Xunit;

namespace RadarWebNetMVC.Tests
{
    /// <summary>
    /// Payslips and the income statement, viewed and sent by e-mail (through the SMTP stand-in,
    /// Debian's python3-aiosmtpd); then the INSS base by payroll type and the base-salary rule.
    /// </summary>
    public class FolhaTests
    {
        /// <summary>
        /// The exact message the e-mail actions are expected to return when the SMTP server cannot
        /// be reached.
        /// </summary>
        private const string ErroEmail = "Erro ao enviar e-mail. Por favor verifique as configurações de e-mail no Radar Empresarial.";
        private static readonly AbreEmpresaResult Emp1 = new AbreEmpresaResult("EMP1", 0, false);
        /// <summary>
        /// October 2026 is the competence of every payroll record written here, which is why the
        /// list shows "10/2026".
        /// </summary>
        private static readonly Competencia Outubro = new Competencia(2026, 10);

        public FolhaTests()
        {
            // xUnit builds a new instance for each test, so the environment is reset and every
            // file below is rewritten before each test.
            Ambiente.Prepara();
            // Payment five days ago keeps calculations 1 to 4 inside the payslip window, which
            // starts one year before that payment.
            var pago = DateTime.Today.AddDays(-5);
            Ambiente.Grava(Emp1, new List<FilialFolha>
            {
                new FilialFolha { Id = 1, RazaoSocial = "Matriz", CPF_CNPJ = "12.345.678/0001-90", LiberadoRecibo = true, LiberadoComprovante = true, DataVisualizacaoComprovantes = 2024, DataVisualizacaoRecibos = new PeriodoVisualizacao { DataInicial = pago.AddYears(-1) } }
            }, "FilialFolha");
            // The branch address carries only city id 10; the test expects the payslip to resolve
            // that id to the municipality name.
            Ambiente.Grava(Emp1, new List<Filial> { new Filial { Id = 1, RazaoSocial = "Matriz", CPF_CNPJ = "12.345.678/0001-90", Endereco = new Endereco { Logradouro = "Av. Central", Numero = 10, IdCidade = 10, UF = "SC" } } }, "Filial");
            Ambiente.Grava(Emp1, new List<Cargo> { new Cargo { Id = 0, Descricao = "Analista", CodigoCBO = "252105" } }, "Cargo");
            Ambiente.Grava(Emp1, new List<Departamento> { new Departamento { Id = 0, Descricao = "Administrativo" } }, "Departamento");
            Ambiente.Grava(Emp1, new List<EventoFolha>
            {
                new EventoFolha { Id = 1, Codigo = 301, Descricao = "INSS", Tipo = TipoEvento.Desconto },
                new EventoFolha { Id = 2, Codigo = 20, Descricao = "Horas extras", Tipo = TipoEvento.Provento },
                new EventoFolha { Id = 3, Codigo = 1, Descricao = "Salário", Tipo = TipoEvento.Provento }
            }, "EventoFolha");
            // Calculation 5 was paid two years before the others, earlier than the one-year
            // payslip window, so it must not appear in the list.
            Ambiente.Grava(Emp1, new List<Calculo>
            {
                Calculo(1, TipoFolha.Mensal, pago),
                Calculo(2, TipoFolha.Ferias, pago),
                Calculo(3, TipoFolha.Rescisao, pago),
                Calculo(4, TipoFolha.Decimo_terceiro, pago),
                new Calculo { Id = 5, Pagamento = pago.AddYears(-2), Funcionarios = new List<uint> { 1 } }
            }, "Calculo");
            // Each base sits on its own field with a distinct value, so the INSS test can tell
            // which field a payroll type reads. The rescission field is zero, while the
            // vacation-refund field holds 4000.
            var totais = new TotalizadorFolha { BaseINSS_Mensal = 1000, BaseINSS_Ferias = 2000, BaseINSS_Rescisao = 0, BaseINSS_FeriasDevolucao = 4000, BaseINSS_13 = 5000, AcumuladoFGTS = 3000, ValorFGTS = 240 };
            // The index i runs from 0 to 3, so i + 1 ties each payroll type to calculation ids 1
            // to 4. The same events apply to all four: two earnings of 100 and 3000 and one INSS
            // deduction of 270.
            Ambiente.Grava(Emp1, new[] { TipoFolha.Mensal, TipoFolha.Ferias, TipoFolha.Rescisao, TipoFolha.Decimo_terceiro }.Select((tipo, i) => new FolhaFuncionario
            {
                IdCalculo = (uint)i + 1, IdFuncionario = 1, Competencia = Outubro, TipoFolha = tipo, DataPagamento = pago, Totalizador = totais,
                Eventos = new List<EventoCalculado>
                {
                    new EventoCalculado { IdEvento = 1, Referencia = 9, ValorCalculado = 270 },
                    new EventoCalculado { IdEvento = 2, Referencia = 4, ValorCalculado = 100 },
                    new EventoCalculado { IdEvento = 3, Referencia = 30, ValorCalculado = 3000 }
                }
            }).ToList(), "FolhaFuncionario");
            // Two rows belong to employee 1 on calculation 1 and one row of 9999 belongs to
            // employee 2; the base-salary test must not pick up the 9999.
            Ambiente.Grava(Emp1, new List<FolhaFuncionarioInfo>
            {
                new FolhaFuncionarioInfo { IdCalculo = 1, IdFuncionario = 1, Competencia = Outubro, Valor = 2500 },
                new FolhaFuncionarioInfo { IdCalculo = 1, IdFuncionario = 1, Competencia = Outubro, TipoInformacao = TipoInformacaoFolha.Percentual, Valor = 500 },
                new FolhaFuncionarioInfo { IdCalculo = 1, IdFuncionario = 2, Competencia = Outubro, Valor = 9999 }
            }, "FolhaFuncionarioInfo");
            // This is the person the income statement is expected to name as the party responsible
            // for the information.
            Ambiente.Grava(Emp1, new List<Responsavel> { new Responsavel { Id = 7, Nome = "Marcos", PrincipalResponsavelInformacao = TipoDocumento.ComprovanteRendimentos } }, "Responsavel");
            // Only calendar year 2025 has a statement, so 2024 finds nothing while still being a
            // viewable year.
            Ambiente.Grava(Emp1, new List<ComprovanteRendimentos> { new ComprovanteRendimentos { IdFuncionario = 1, AnoCalendario = 2025, IdFilial = 1, TotalRendimentos = 54000, ValorIRRF = 2150 } }, "ComprovanteRendimentos");
            // Logs in employee 1 so the controllers have a session for the tests below.
            PortalTests.Entra(1, "1234");
        }

        /// <summary>
        /// Builds a calculation in which the competence, calculation competence and table
        /// competence are all October, and which includes only employee 1.
        /// </summary>
        private static Calculo Calculo(uint id, TipoFolha tipo, DateTime pagamento)
        {
            return new Calculo { Id = id, TipoFolha = tipo, Pagamento = pagamento, Competencia = Outubro, CompetenciaCalculo = Outubro, CompetenciaTabela = Outubro, Funcionarios = new List<uint> { 1 } };
        }

        /// <summary>
        /// Returns the model of the payslip view for the given calculation id; the tests expect
        /// null when the id is unknown or not numeric.
        /// </summary>
        private static ReciboModel Recibo(string id)
        {
            return (ReciboModel)Ambiente.Controlador(new ReciboController()).MostrarRecibo(id).Model;
        }

        /// <summary>
        /// Reads a property by name from the JSON result's data object through reflection, because
        /// that object has no type the test can cast to.
        /// </summary>
        private static object Campo(ActionResult json, string nome)
        {
            var dados = ((JsonResult)json).Data;
            // GetProperty returns null for a missing name, so a misspelled field name fails here
            // with a NullReferenceException rather than as an assertion.
            return dados.GetType().GetProperty(nome).GetValue(dados, null);
        }

        /// <summary>
        /// The SMTP stand-in on a free port of 127.0.0.1 as the installation's e-mail account; returns
        /// its mailbox (null port: an account whose server is down).
        /// </summary>
        private static string Smtp(Action<string> enviar, bool servidorNoAr)
        {
            // Binding to port 0 makes the OS pick a free port. The listener is stopped again so
            // the port stays free for the mail server, or stays closed when no server is wanted.
            var escuta = new TcpListener(IPAddress.Loopback, 0);
            escuta.Start();
            var porta = ((IPEndPoint)escuta.LocalEndpoint).Port;
            escuta.Stop();
            // The installation's e-mail settings file is overwritten so the application sends to
            // this port on the loopback address.
            ELDETEC.Helpers.ArquivoXmlHelper.Grava(Path.Combine(Ambiente.Instalacao, "InformacaoContaEMail.xml"),
                new InformacaoContaEMail { ConfiguracaoSMTP = new ConfiguracaoSMTP { Host = "127.0.0.1", Port = porta } });
            var caixa = Path.Combine(Ambiente.Instalacao, "caixa");
            // When the server is down, the action runs against a port that nothing listens on, so
            // the send fails and the action's error path is used.
            if (!servidorNoAr)
            {
                enviar(caixa);
                return caixa;
            }
            // aiosmtpd's Mailbox handler stores each message as a maildir file under the mailbox
            // folder, which is where the tests later look in "new".
            using (var servidor = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + porta + " -c aiosmtpd.handlers.Mailbox " + caixa) { UseShellExecute = false }))
            {
                try
                {
                    // Polls every 100 ms, for at most about 10 seconds, until the server accepts
                    // connections. If it never does, the action still runs and the mail assertions
                    // fail.
                    for (var i = 0; i < 100 && !Aberta(porta); i++)
                        Thread.Sleep(100);
                    enviar(caixa);
                }
                finally
                {
                    // Killing the server in finally stops it even when the action throws, so no
                    // process keeps the port after the test.
                    servidor.Kill();
                }
            }
            return caixa;
        }

        private static bool Aberta(int porta)
        {
            try
            {
                // The TcpClient constructor connects at once; a refused connection raises
                // SocketException, which here means the server is not yet listening.
                using (new TcpClient("127.0.0.1", porta))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void ReciboListaAsFolhasDoPeriodoVisivelEMostraORecibo()
        {
            // Lists the calculations the employee may see: 1, 2 and 4. Calculation 5 falls outside
            // the payment window, and rescission calculation 3 is expected to be left out.
            var lista = ((IEnumerable<CalculoModel>)Ambiente.Controlador(new ReciboController()).Index().Model).ToList();
            var recibo = Recibo("1");

            Assert.Equal(new[] { "1", "2", "4" }, lista.Select(c => c.Id));
            Assert.Equal("10/2026", lista[0].Competencia);
            // Events come out ordered by event code (1, 20, 301), not in the order they were
            // stored.
            Assert.Equal(new ushort[] { 1, 20, 301 }, recibo.Eventos.Select(e => e.Codigo));
            // Total earnings 3100 is the two earnings added, 3000 + 100; net 2830 is 3100 minus
            // the INSS deduction of 270.
            Assert.Equal(3100m, recibo.TotalVencimentos);
            Assert.Equal(2830m, recibo.TotalLiquido);
            Assert.Equal("Matriz", recibo.RazaoSocial);
            Assert.Equal("Joinville", recibo.MunicipioEmpresa);
            Assert.Equal("252105", recibo.CBO);
            // The FGTS base is expected from the accumulated FGTS total (3000), not from the FGTS
            // amount of 240.
            Assert.Equal(3000m, recibo.BaseCalculoFGTS);
            Assert.Null(Recibo("99"));
            Assert.Null(Recibo("abc"));
        }

        [Fact]
        public void ReciboPorEmailChegaAosDestinatariosOuDaOErro()
        {
            ActionResult resposta = null;
            // Two recipients separated by a semicolon are expected to appear together in the To
            // header, joined by a comma.
            var caixa = Smtp(c => resposta = Ambiente.Controlador(new ReciboController()).EnviarEmail("1", "ana@emp1.example", "rh@emp1.example;ana@emp1.example", "Recibo", "Segue"), true);
            // Single also asserts that exactly one message arrived, so both recipients must go in
            // one e-mail.
            var email = File.ReadAllText(Directory.GetFiles(Path.Combine(caixa, "new")).Single());

            Assert.Equal(true, Campo(resposta, "res"));
            Assert.Contains("To: rh@emp1.example, ana@emp1.example", email);
            Assert.Contains("filename=RPG.html", email);

            // The second run leaves the port closed, so the action must report failure through the
            // "res" and "msg" fields instead of throwing.
            Smtp(c => resposta = Ambiente.Controlador(new ReciboController()).EnviarEmail("1", "ana@emp1.example", "rh@emp1.example", "Recibo", "Segue"), false);
            Assert.Equal(false, Campo(resposta, "res"));
            Assert.Equal(ErroEmail, Campo(resposta, "msg"));
        }

        [Fact]
        public void ComprovanteDoAnoComResponsavelMensagensEEnvio()
        {
            var controlador = Ambiente.Controlador(new ComprovanteRendimentosController());
            var comprovante = (ComprovanteRendimentosModel)controlador.BuscarComprovante("2025").Model;

            Assert.Equal(54000m, comprovante.TotalRendimentos);
            Assert.Equal("Marcos", comprovante.NomeResponsavel);
            Assert.Equal("12.345.678/0001-90", comprovante.CnpjCpfPagadora);
            // 2023 comes before the branch's first viewable statement year of 2024, so the year
            // itself is refused.
            Assert.Equal("O ano informado não está disponível para consulta.", Ambiente.Controlador(new ComprovanteRendimentosController()).BuscarComprovante("2023").ViewBag.mensagem);
            // 2024 is a viewable year but holds no statement, which gives a different message from
            // the refused year.
            Assert.Equal("Nenhum comprovante encontrado para o ano especificado.", Ambiente.Controlador(new ComprovanteRendimentosController()).BuscarComprovante("2024").ViewBag.mensagem);

            ActionResult resposta = null;
            // The income-statement action reports success through a "success" field, not the "res"
            // field the payslip action uses.
            var caixa = Smtp(c => resposta = Ambiente.Controlador(new ComprovanteRendimentosController()).EnviarEmail("2025", "ana@emp1.example", "rh@emp1.example", "Comprovante", "Segue"), true);
            Assert.Equal(true, Campo(resposta, "success"));
            Assert.Contains("filename=RCR.html", File.ReadAllText(Directory.GetFiles(Path.Combine(caixa, "new")).Single()));
        }

        [Fact]
        public void BaseDoINSSConformeOTipoDaFolha()
        {
            // Calculations 1 to 4 are monthly, vacation, rescission and thirteenth salary. Each is
            // expected to read a different base field from the shared totals.
            Assert.Equal(1000m, Recibo("1").SalarioContrINSS);
            Assert.Equal(2000m, Recibo("2").SalarioContrINSS);
            // Rescission expects 4000, the vacation-refund base, while the rescission base field
            // holds 0.
            Assert.Equal(4000m, Recibo("3").SalarioContrINSS);
            Assert.Equal(5000m, Recibo("4").SalarioContrINSS);
        }

        [Fact]
        public void SalarioBaseFixoOuDasInformacoesDaFolha()
        {
            // With no fixed-salary record, the base salary is expected from the payroll
            // information of calculation 1 for employee 1 only.
            Assert.Equal(3000m, Recibo("1").SalarioBase);

            // A fixed-salary record for the employee takes precedence: the same payslip must then
            // show 4200.
            Ambiente.Grava(Emp1, new List<FuncionarioFolhaInformacaoAdicional>
            {
                new FuncionarioFolhaInformacaoAdicional { IdFuncionario = 1, TipoSalario = TipoSalario.Fixo, Salario = 4200 }
            }, "FuncionarioFolhaInformacaoAdicional");
            Assert.Equal(4200m, Recibo("1").SalarioBase);
        }
    }
}
