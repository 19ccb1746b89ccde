/*
 * Drives the expiry-notice service end to end against a temporary installation. It checks both
 * what the service records in AvisoVencimento.xml and what reaches the SMTP sink. Each test builds
 * an Instalacao, writes employees, extra payroll data and contact records as XML, and runs
 * DispararAvisos once or twice. It then reads back the recorded notices, the captured messages and
 * the event log. Two tests call lower pieces directly: the e-mail notifier's type filter, and the
 * family-allowance document processor, which is fed different dates through DateTimeHelper.Today.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELDETEC;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using FPService.Servicos;
using FPService.Servicos.Processadores;
using Xunit;

namespace FPService.Tests
{
    public class AvisosVencimentosServiceTests
    {
        /// <summary>
        /// The four flags held by the shared rh/dp contact in the first test. They match the four
        /// messages expected at that address pair, one each for the Aso, ContratoPrazoDeterminado,
        /// Dependente and Ferias notices.
        /// </summary>
        private const TipoVencimento Quatro = TipoVencimento.ComunicacaoASO | TipoVencimento.ComunicacaoTermino
                                              | TipoVencimento.ComunicacaoDependente | TipoVencimento.ComunicacaoFerias;

        [Fact]
        public void UmaPassadaGravaOsAvisosEEnviaUmEmailPorContatoETipo()
        {
            using (var instalacao = new Instalacao())
            {
                var hoje = Instalacao.Hoje;
                var zeca = Instalacao.Funcionario(1, "Zeca Dias", "zeca@localhost");
                // Admitted 80 days ago on a 90-day fixed-term contract, so the contract ends 10
                // days after Hoje. The test expects this to produce a ContratoPrazoDeterminado
                // notice for id 1.
                zeca.TipoContrato = "Prazo determinado";
                zeca.DiasContrato = 90;
                zeca.DataAdmissao = hoje.AddDays(-80);
                // The acquisition period ended on 04/06/2029 (a year before Hoje plus 10 days)
                // with a balance of 30 still open; the test expects a Ferias notice for id 1 from
                // it.
                zeca.PeriodosAquisitivos.Add(new PeriodoAquisitivo { Inicio = hoje.AddYears(-2), Fim = hoje.AddYears(-1).AddDays(10), Saldo = 30 });
                // Empty e-mail: Ana gets notices, but the message counts below leave no message
                // addressed to her.
                var ana = Instalacao.Funcionario(2, "Ana Lima", "");
                var demitido = Instalacao.Funcionario(3, "Beto Demitido", "beto@localhost");
                // Dismissed yesterday. Even though the helper gave Beto an ASO due in 5 days like
                // the others, the test expects no notice for id 3 and no mention of him in the ASO
                // message.
                demitido.DataDemissao = hoje.AddDays(-1);
                instalacao.Grava("Funcionario.xml", new List<Funcionario> { zeca, ana, demitido });
                // Lia is an income-tax dependent born 28/05/2009, so she turns 21 three days after
                // Hoje. Rui is Ana's eight-year-old family-allowance dependent, behind
                // DocumentoSalarioFamilia:2.
                instalacao.Grava("FuncionarioFolhaInformacaoAdicional.xml", new List<FuncionarioFolhaInformacaoAdicional>
                {
                    new FuncionarioFolhaInformacaoAdicional { IdFuncionario = 1, Dependentes = { new Dependente { Nome = "Lia Dias", DataNascimento = hoje.AddYears(-21).AddDays(3), DependenteIR = true } } },
                    new FuncionarioFolhaInformacaoAdicional { IdFuncionario = 2, Dependentes = { new Dependente { Nome = "Rui Lima", DataNascimento = hoje.AddYears(-8), SalarioFamilia = true } } }
                });
                // Subscribes only to SalarioFamilia with 10 days' notice and the Documento option.
                // The total of five messages below leaves none for sf@localhost in this pass.
                var salarioFamilia = Instalacao.Contato("sf@localhost", TipoVencimento.SalarioFamilia, 10);
                salarioFamilia.TipoOpcaoVencimentos = TipoOpcaoVencimento.Documento;
                // Two addresses share one Email field, separated by a semicolon; the assertions
                // below expect them together, in this order, as the recipients of a single
                // message.
                instalacao.Contatos(Instalacao.Contato("rh@localhost;dp@localhost", Quatro), salarioFamilia);

                new AvisosVencimentosService().DispararAvisos();

                // Comparing sorted Tipo:Id strings makes the check independent of the order in
                // which notices are written. Beto (id 3) is absent, and Ana has both an Aso notice
                // and the family-allowance notice.
                Assert.Equal(new[] { "Aso:1", "Aso:2", "ContratoPrazoDeterminado:1", "Dependente:1", "DocumentoSalarioFamilia:2", "Ferias:1" },
                             instalacao.Avisos().Select(x => x.Tipo + ":" + x.IdFuncionario).OrderBy(x => x));
                // Hoje, 25/05, is six days before the 31/05 deadline and inside the contact's
                // 10-day window, so the due date is 31/05/2030.
                Assert.Contains(instalacao.Avisos(), x => x.Tipo == TipoOcorrenciaVencimento.DocumentoSalarioFamilia && x.DataVencimento == new DateTime(2030, 5, 31));

                var mensagens = instalacao.Smtp.Mensagens;
                Assert.Equal(5, mensagens.Count);
                // Four messages go to the rh/dp pair, and exactly one goes to Zeca's own address,
                // naming his dependent Lia.
                Assert.Equal(4, mensagens.Count(x => x.Para.SequenceEqual(new[] { "rh@localhost", "dp@localhost" })));
                var empregado = Assert.Single(mensagens, x => x.Para.SequenceEqual(new[] { "zeca@localhost" }));
                Assert.Contains("Lia Dias", empregado.Corpo);

                // The ASO message opens with the company name. It lists Ana before Zeca even
                // though Zeca has the lower id, and leaves out the dismissed Beto.
                var atestados = Assert.Single(mensagens, x => x.Corpo.Contains("Validade dos Atestados")).Corpo;
                Assert.StartsWith("EMP1,<br/>", atestados);
                Assert.True(atestados.IndexOf("Ana Lima") < atestados.IndexOf("Zeca Dias"));
                Assert.DoesNotContain("Beto", atestados);
                // The due-date cell holds Hoje plus 5 days, 30/05/2030, with the table styling
                // written inline on the cell.
                Assert.Contains("<td style='padding: 5px; border-top: 1px solid black; border-bottom: 1px solid black; border-collapse: collapse;'>" +
                                hoje.AddDays(5).ToString("dd/MM/yyyy") + "</td></tr>", atestados);
                // The body ends with the signature followed by Environment.NewLine, so the
                // platform line ending is part of the expectation.
                Assert.EndsWith("Atenciosamente, Equipe Exemplo" + Environment.NewLine, atestados);
            }
        }

        [Fact]
        public void CadaTipoDeOcorrenciaEEnviadoSoAQuemAssinaASuaFlag()
        {
            // Maps each occurrence type to the single TipoVencimento flag whose contacts should
            // receive it, or to null where no flag accepts it. Indexing with a type missing from
            // this map throws KeyNotFoundException, so a new occurrence type fails the test until
            // it is mapped here.
            var flags = new Dictionary<TipoOcorrenciaVencimento, TipoVencimento?>
            {
                { TipoOcorrenciaVencimento.Experiencia, TipoVencimento.ComunicacaoExperiencia },
                { TipoOcorrenciaVencimento.ExperienciaEmpregado, TipoVencimento.ComunicacaoExperiencia },
                { TipoOcorrenciaVencimento.Aso, TipoVencimento.ComunicacaoASO },
                { TipoOcorrenciaVencimento.ContratoPrazoDeterminado, TipoVencimento.ComunicacaoTermino },
                { TipoOcorrenciaVencimento.ContratoPrazoDeterminadoEmpregado, TipoVencimento.ComunicacaoTermino },
                { TipoOcorrenciaVencimento.Estabilidade, TipoVencimento.ComunicacaoEstabilidade },
                { TipoOcorrenciaVencimento.Dependente, TipoVencimento.ComunicacaoDependente },
                { TipoOcorrenciaVencimento.DependenteEmpregado, null },
                { TipoOcorrenciaVencimento.Ferias, TipoVencimento.ComunicacaoFerias },
                { TipoOcorrenciaVencimento.SindicatoFilia, TipoVencimento.ComunicacaoSindFilEmp },
                { TipoOcorrenciaVencimento.SindicatoSegue, TipoVencimento.ComunicacaoSindSegEmp },
                { TipoOcorrenciaVencimento.DependenteAdicional, TipoVencimento.ComunicacaoDependenteAdicional },
                { TipoOcorrenciaVencimento.DependenteAdicionalEmpregado, TipoVencimento.ComunicacaoDependenteAdicional },
                { TipoOcorrenciaVencimento.CarteiraEstrangeira, null },
                { TipoOcorrenciaVencimento.DocumentoSalarioFamilia, null }
            };
            // Built with null and no contacts, since only its type filter is exercised.
            var avisador = new AvisadorVencimentosEmail(null, new ComunicacaoVencimento[0]);
            // Keeps the values that are a single power of two, since x & (x - 1) is zero only then
            // (8 & 7 = 0, but 12 & 11 = 8). Comparing their distinct count with the number of
            // names proves every member is its own bit, with no zero, combined or duplicated
            // value.
            var bits = Enum.GetValues(typeof(TipoVencimento)).Cast<int>().Where(x => x != 0 && (x & (x - 1)) == 0).Distinct();
            Assert.Equal(Enum.GetNames(typeof(TipoVencimento)).Length, bits.Count());

            // Crosses every occurrence type with every flag. ValidaTipoOcorrencia must be true for
            // exactly the mapped flag and false for all the rest, which means always false for the
            // null-mapped types.
            foreach (TipoOcorrenciaVencimento tipo in Enum.GetValues(typeof(TipoOcorrenciaVencimento)))
                foreach (TipoVencimento flag in Enum.GetValues(typeof(TipoVencimento)))
                    Assert.True(avisador.ValidaTipoOcorrencia(tipo, flag) == (flags[tipo] == flag), tipo + " / " + flag);
        }

        [Fact]
        public void DocumentosDoSalarioFamiliaSoNosDiasAntesDe31DeMaioOu30DeNovembro()
        {
            using (var instalacao = new Instalacao())
            {
                // No e-mail, and the company set directly, because the processor is handed this
                // object rather than reading Funcionario.xml.
                var funcionario = Instalacao.Funcionario(1, "Zeca Dias", "");
                funcionario.Empresa = instalacao.Empresa;
                instalacao.Grava("FuncionarioFolhaInformacaoAdicional.xml", new List<FuncionarioFolhaInformacaoAdicional>
                {
                    new FuncionarioFolhaInformacaoAdicional { IdFuncionario = 1, Dependentes = { new Dependente { Nome = "Rui", SalarioFamilia = true } } }
                });
                var contato = Instalacao.Contato("sf@localhost", TipoVencimento.SalarioFamilia, 10);
                contato.TipoOpcaoVencimentos = TipoOpcaoVencimento.Documento;
                // Built once with the contact; the lambda below only moves the clock, so every
                // call reuses this processor.
                var processador = new ProcessadorDocumentosSalarioFamilia(instalacao.Empresa, new[] { contato });

                // Sets the shared clock before each run and returns only the due dates;
                // Instalacao.Dispose puts DateTimeHelper.Today back to the real date.
                Func<DateTime, DateTime[]> vencimentos = hoje =>
                {
                    DateTimeHelper.Today = hoje;
                    return processador.Processar(new[] { funcionario }).Select(x => x.DataVencimento).ToArray();
                };

                // With 10 days' notice, 20/05 is 11 days before 31/05 and yields nothing, while
                // 21/05 is exactly 10 days before and yields 31/05. The deadline day still counts,
                // 01/06 yields nothing, 25/11 yields 30/11, and 01/12 is past the second deadline.
                Assert.Empty(vencimentos(new DateTime(2030, 5, 20)));
                Assert.Equal(new[] { new DateTime(2030, 5, 31) }, vencimentos(new DateTime(2030, 5, 21)));
                Assert.Equal(new[] { new DateTime(2030, 5, 31) }, vencimentos(new DateTime(2030, 5, 31)));
                Assert.Empty(vencimentos(new DateTime(2030, 6, 1)));
                Assert.Equal(new[] { new DateTime(2030, 11, 30) }, vencimentos(new DateTime(2030, 11, 25)));
                Assert.Empty(vencimentos(new DateTime(2030, 12, 1)));

                // Clearing only the option switches the processor off, even though the
                // SalarioFamilia flag is still set.
                contato.TipoOpcaoVencimentos = 0;
                Assert.False(new ProcessadorDocumentosSalarioFamilia(instalacao.Empresa, new[] { contato }).ProcessamentoAtivado());
            }
        }

        [Fact]
        public void UmaSegundaPassadaNaoGravaDeNovoEGemeosSaoAvisosDistintos()
        {
            using (var instalacao = new Instalacao())
            {
                // Both twins share this birth date, turning 21 three days after Hoje.
                var nascimento = Instalacao.Hoje.AddYears(-21).AddDays(3);
                instalacao.Grava("Funcionario.xml", new List<Funcionario> { Instalacao.Funcionario(1, "Zeca Dias", "") });
                instalacao.Grava("FuncionarioFolhaInformacaoAdicional.xml", new List<FuncionarioFolhaInformacaoAdicional>
                {
                    new FuncionarioFolhaInformacaoAdicional
                    {
                        IdFuncionario = 1,
                        Dependentes =
                        {
                            new Dependente { Nome = "Lia Dias", DataNascimento = nascimento, DependenteIR = true },
                            new Dependente { Nome = "Leo Dias", DataNascimento = nascimento, DependenteIR = true }
                        }
                    }
                });
                instalacao.Contatos(Instalacao.Contato("rh@localhost", TipoVencimento.ComunicacaoDependente));

                // Two complete passes over the same files, each with a new service; the test
                // expects the second to add no records.
                new AvisosVencimentosService().DispararAvisos();
                new AvisosVencimentosService().DispararAvisos();

                // One notice per dependent, told apart by Descricao, although both belong to the
                // same employee and share a birth date.
                Assert.Equal(new[] { "Leo Dias", "Lia Dias" }, instalacao.Avisos().Select(x => x.Descricao).OrderBy(x => x));
                // The count covers both passes together, since the sink keeps every message it
                // received.
                Assert.Equal(2, instalacao.Smtp.Mensagens.Count);
            }
        }

        [Fact]
        public void UmContatoQueFalhaERegistradoEOsOutrosRecebem()
        {
            using (var instalacao = new Instalacao())
            {
                instalacao.Grava("Funcionario.xml", new List<Funcionario> { Instalacao.Funcionario(1, "Zeca Dias", "") });
                // The first address ends with a separator, the second contact has no address, and
                // the third is well formed. The single message to bom@localhost shows a failing
                // contact does not stop the ones after it.
                instalacao.Contatos(Instalacao.Contato("ruim@localhost;", TipoVencimento.ComunicacaoASO),
                                    Instalacao.Contato("", TipoVencimento.ComunicacaoASO),
                                    Instalacao.Contato("bom@localhost", TipoVencimento.ComunicacaoASO));

                new AvisosVencimentosService().DispararAvisos();

                var mensagem = Assert.Single(instalacao.Smtp.Mensagens);
                Assert.Equal(new[] { "bom@localhost" }, mensagem.Para);
                // The logged entry gives the company line and then the exception type, joined by a
                // bare line feed.
                Assert.Contains("Empresa: EMP1\nSystem.ArgumentException", instalacao.EventLog());
            }
        }

        [Fact]
        public void UmAvisoQueNaoSeGravaERegistradoEOsEmailsSaoEnviados()
        {
            using (var instalacao = new Instalacao())
            {
                instalacao.Grava("Funcionario.xml", new List<Funcionario> { Instalacao.Funcionario(1, "Zeca Dias", "") });
                instalacao.Contatos(Instalacao.Contato("rh@localhost", TipoVencimento.ComunicacaoASO));
                // Creates the notice file, empty, so it exists to be opened before the service
                // runs.
                instalacao.Grava("AvisoVencimento.xml", new List<AvisoVencimento>());

                // A handle that shares only reading keeps the service from writing the file during
                // the pass. The test expects that failure to be logged as an IOException while the
                // ASO message still goes out.
                using (System.IO.File.Open(instalacao.Empresa.GetArquivo("AvisoVencimento.xml"), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    new AvisosVencimentosService().DispararAvisos();

                Assert.Contains("Empresa: EMP1\nSystem.IO.IOException", instalacao.EventLog());
                Assert.Single(instalacao.Smtp.Mensagens);
            }
        }

        [Fact]
        public void SemServidorSmtpNadaEEnviadoEOsAvisosSaoGravados()
        {
            using (var instalacao = new Instalacao())
            {
                instalacao.Grava("Funcionario.xml", new List<Funcionario> { Instalacao.Funcionario(1, "Zeca Dias", "") });
                instalacao.Contatos(Instalacao.Contato("rh@localhost", TipoVencimento.ComunicacaoASO));
                // Overwrites the account written by the Instalacao constructor with an empty Host,
                // keeping the sink's port.
                ELDETEC.Helpers.ArquivoXmlHelper.Grava(System.IO.Path.Combine(instalacao.Diretorio, "InformacaoContaEMail.xml"),
                    new InformacaoContaEMail { EmailAddress = "radar@localhost", ConfiguracaoSMTP = new ConfiguracaoSMTP { Host = "", Port = instalacao.Smtp.Port } });

                new AvisosVencimentosService().DispararAvisos();

                // No message reaches the sink, yet the single ASO notice is still recorded.
                Assert.Empty(instalacao.Smtp.Mensagens);
                Assert.Single(instalacao.Avisos());
            }
        }
    }
}
