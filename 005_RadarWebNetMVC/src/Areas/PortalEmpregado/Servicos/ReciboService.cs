/*
 * Builds pay-slip data and e-mails the formatted slip for the employee stored in the session under
 * "funcionario". BuscaCalculos lists that employee's payroll runs, excluding terminations, paid
 * between the branch's viewing start date and now. ObterRecibo takes one run, loads the employee's
 * payroll sheet for it, turns its calculated events into Evento lines and fills a ReciboModel with
 * branch, position, department, base salary, INSS, FGTS and IRRF figures and totals.
 * EncaminharEmail instead passes a filter for the same run to DocumentoReciboPagamento, which
 * renders and sends the report. Business objects come in through the constructor, while the
 * employee is read from the session on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Biz;
using System.Web;
using ELDETEC.Radar.Interop;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Folha.Biz.Helpers;
using ELDETEC.Radar.Folha.Relatorio.Leiaute;
using ELDETEC.Radar.Relatorio.Leiaute;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Servicos
{
    public class ReciboService
    {
        private readonly CalculoBiz calculoBiz;
        private readonly FolhaFuncionarioBiz folhaFuncionarioBiz;
        private readonly FilialBiz filialBiz;
        private readonly MunicipioBiz municipioBiz;
        private readonly CargoBiz cargoBiz;
        private readonly DepartamentoBiz departamentoBiz;
        private readonly EventoBiz eventoBiz;
        private readonly FuncionarioFolhaHelper funcionarioFolhaHelper;

        public ReciboService(CalculoBiz calculoBiz,
                              FolhaFuncionarioBiz folhaFuncionarioBiz,
                              FilialBiz filialBiz,
                              MunicipioBiz municipioBiz,
                              CargoBiz cargoBiz,
                              DepartamentoBiz departamentoBiz,
                              EventoBiz eventoBiz,
                              FuncionarioFolhaHelper funcionarioFolhaHelper)
        {
            this.calculoBiz = calculoBiz;
            this.folhaFuncionarioBiz = folhaFuncionarioBiz;
            this.filialBiz = filialBiz;
            this.municipioBiz = municipioBiz;
            this.cargoBiz = cargoBiz;
            this.departamentoBiz = departamentoBiz;
            this.eventoBiz = eventoBiz;
            this.funcionarioFolhaHelper = funcionarioFolhaHelper;
        }

        /// <summary>
        /// Resolves its own FilialFolhaBiz instead of using an injected one; the employee's branch
        /// must exist, since its viewing start date bounds the search.
        /// </summary>
        public Calculo[] BuscaCalculos()
        {
            Funcionario funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            FilialFolhaBiz filialFolhaBiz = DependencyHelper.GetInstance<FilialFolhaBiz>();
            FilialFolha filial = filialFolhaBiz.Le(funcionario.IdFilial);
            CalculoFiltro filtro = new CalculoFiltro();
            filtro.AdicionaFuncionario(funcionario.Id);
            // Termination runs are left out of the list.
            filtro.IncluirRescisao = false;
            filtro.DataPagamentoInicial = filial.DataVisualizacaoRecibos.DataInicial;
            // The window ends at the current moment, so runs whose payment date is still in the
            // future are not listed.
            filtro.DataPagamentoFinal = DateTime.Now;

            return calculoBiz.Busca(filtro);
        }

        /// <summary>
        /// Loads the run by id and builds the slip through the Calculo overload.
        /// </summary>
        public ReciboModel ObterRecibo(uint idCalculo)
        {
            return ObterRecibo(calculoBiz.Le(idCalculo));
        }

        /// <summary>
        /// Returns the result of DocumentoReciboPagamento.EncaminharEmail. The recipients string is
        /// split on semicolons, one recipient per entry; a trailing semicolon leaves an empty
        /// entry, because Split keeps empty strings.
        /// </summary>
        public bool EncaminharEmail(uint idCalculo, string de, string para, string assunto, string mensagem)
        {
            Funcionario funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            Calculo calculo = calculoBiz.Le(idCalculo);
            // The filter narrows the report to this run's competences and sheet type, the
            // service's company and the session employee only.
            DocumentoReciboPagamento.FiltroReciboPagamento filtro = new DocumentoReciboPagamento.FiltroReciboPagamento();
            filtro.CompetenciaCalculo = calculo.CompetenciaCalculo;
            filtro.Competencia = calculo.Competencia;
            filtro.Empresas = new[] { calculoBiz.Empresa };
            filtro.IdEmpregados = new[] { funcionario.Id };
            filtro.TipoFolha = calculo.TipoFolha;
            filtro.OrdenacaoFuncionario = TipoOrdenacaoFuncionario.Codigo;
            // Only the Modelo of this selected layout is passed on to the sender.
            LeiauteSelecionado leiaute = new LeiauteSelecionado("modelo padrao", TipoModelador.Nenhum);

            // The generator is tied to the same company as calculoBiz both when built and again
            // through TrocaEmpresa before rendering.
            IGeradorLeiaute geradorLeiaute = new GeradorLeiautes(calculoBiz.Empresa, Modulo.Folha, "RPG", "Recibo de Pagamento");
            geradorLeiaute.SetDesktop("desktop");
            geradorLeiaute.TrocaEmpresa(calculoBiz.Empresa);


            return DocumentoReciboPagamento.EncaminharEmail(geradorLeiaute, filtro, leiaute.Modelo, de, assunto, mensagem, para.Split(';'));
        }
        /// <summary>
        /// Every lookup uses the session employee: the payroll sheet for this run, the branch, the
        /// city, the position and the department.
        /// </summary>
        public ReciboModel ObterRecibo(Calculo calculo)
        {
            Funcionario funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            FolhaFuncionario folhaCompleta = folhaFuncionarioBiz.Le(funcionario.Id, calculo);
            
            EventoCalculado[] eventosFolha = folhaCompleta.GetEventosCalculados();

            // ToList runs the per-event definition lookups once, because the list is enumerated
            // several times below by the two filters and the two sums.
            List<Evento> eventos = ObterEventos(eventosFolha, calculo.CompetenciaTabela).ToList();

            Filial filial = filialBiz.Le(funcionario.IdFilial);

            var salarioBase = CalculaInfoSalario(calculo, folhaCompleta);

            TotalizadorFolha totalizadores = folhaFuncionarioBiz.GetTotalizadorFolha(folhaCompleta, true, folhaCompleta.TipoFolha);

            // The INSS base depends on the sheet type, so it is chosen from the totals after they
            // are computed for this sheet.
            var salarioContrINSS = CalculaINSS(totalizadores, folhaCompleta);

            // Eventos lists earnings first, then deductions, each ordered by code: codes 5
            // (desconto), 1 and 3 (vencimento) show as 1, 3, 5. Lines with both values zero are
            // not shown, but the totals sum every event, so they add nothing there anyway.
            return new ReciboModel
                {
                    PeriodoFolha = string.Format("{0} até {1}", calculo.InicioFolha.ToString("dd/MM/yyyy"), calculo.FinalFolha.ToString("dd/MM/yyyy")),
                    DataAdmissao = funcionario.DataAdmissao,
                    Eventos = eventos.Where(x => x.Vencimento > 0 && x.Desconto == 0).OrderBy(x => x.Codigo).Concat(eventos.Where(x => x.Desconto > 0 && x.Vencimento == 0).OrderBy(x => x.Codigo)),
                    RazaoSocial = filial.RazaoSocial,
                    EnderecoEmpresa = string.Format("{0}, {1}", filial.Endereco.Logradouro, filial.Endereco.Numero),
                    MunicipioEmpresa = municipioBiz.Le(filial.Endereco.IdCidade).Nome,
                    CnpjCei = filial.CPF_CNPJ,
                    NomeFuncionario = funcionario.Nome,
                    CBO = cargoBiz.Le(funcionario.IdCargo).CodigoCBO,
                    Cargo = cargoBiz.Le(funcionario.IdCargo).Descricao,
                    Departamento = departamentoBiz.Le(funcionario.IdDepartamento).Descricao,
                    Mensagem = folhaCompleta.Mensagem,
                    SalarioBase = salarioBase,
                    SalarioContrINSS = salarioContrINSS,
                    BaseCalculoFGTS = totalizadores.AcumuladoFGTS,
                    FGTSDoMes = totalizadores.ValorFGTS,
                    BaseCalculoIRPF = totalizadores.BaseIRRF,
                    FaixaIRPF = totalizadores.AliquotaIRRF,
                    TotalDescontos = eventos.Sum(x => x.Desconto),
                    TotalVencimentos = eventos.Sum(x => x.Vencimento),
                    Codigo = funcionario.Codigo,
                    UF = filial.Endereco.UF,
                    DataPagamento = folhaCompleta.DataPagamento,
                    TipoFolha = folhaCompleta.TipoFolha,
                    Competencia = calculo.Competencia.ParaMesAno()
                };
        }

        /// <summary>
        /// Deferred: each definition is read with the run's table competence, so code, description
        /// and type reflect that competence. Provento and Base values go to Vencimento, Desconto
        /// values to Desconto, and any other type leaves both at zero.
        /// </summary>
        private IEnumerable<Evento> ObterEventos(IEnumerable<EventoCalculado> eventosCalculados, ELDETEC.Competencia competencia)
        {
            return eventosCalculados.Select(eventoCalculo => new { eventoCalculo, evento = eventoBiz.Le(eventoCalculo.IdEvento, competencia) })
                .Select(x => new Evento()
                   {
                       Codigo = x.evento.Codigo,
                       Descricao = x.evento.Descricao,
                       Referencia = x.eventoCalculo.Referencia,
                       Vencimento = x.evento.Tipo == TipoEvento.Provento || x.evento.Tipo == TipoEvento.Base ? x.eventoCalculo.ValorCalculado : 0,
                       Desconto = x.evento.Tipo == TipoEvento.Desconto ? x.eventoCalculo.ValorCalculado : 0
                   });
        }
        /// <summary>
        /// Picks the INSS base that matches the sheet type; both thirteenth-salary types share
        /// BaseINSS_13, and types not listed use the general BaseINSS. A zero result for Mensal or
        /// Rescisao falls back to BaseINSS_FeriasDevolucao: a monthly sheet with a monthly base of
        /// 0 and a holiday-return base of 1500 reports 1500. Other types keep zero.
        /// </summary>
        private static decimal CalculaINSS(TotalizadorFolha totalizadores, FolhaFuncionario folha)
        {
            decimal salarioContrINSS = 0;
            if (folha.TipoFolha == TipoFolha.Rescisao)
            {
                salarioContrINSS = totalizadores.BaseINSS_Rescisao;
            }
            else if (folha.TipoFolha == TipoFolha.Ferias)
            {
                salarioContrINSS = totalizadores.BaseINSS_Ferias;
            }
            else if (folha.TipoFolha == TipoFolha.Adiantamento13 || folha.TipoFolha == TipoFolha.Decimo_terceiro)
            {
                salarioContrINSS = totalizadores.BaseINSS_13;
            }
            else if (folha.TipoFolha == TipoFolha.Mensal)
            {
                salarioContrINSS = totalizadores.BaseINSS_Mensal;
            }
            else
            {
                salarioContrINSS = totalizadores.BaseINSS;
            }

            if (salarioContrINSS == 0)
            {
                if (folha.TipoFolha == TipoFolha.Mensal || folha.TipoFolha == TipoFolha.Rescisao)
                {
                    salarioContrINSS = totalizadores.BaseINSS_FeriasDevolucao;
                }
            }
            return salarioContrINSS;
        }
        /// <summary>
        /// The payroll helper chooses the salary source for this run: either a fixed ValorSalario,
        /// or, for PorTipoInfoFolha, the sum of the value-type amounts of this run's Valor and
        /// Percentual information entries.
        /// </summary>
        private decimal CalculaInfoSalario(Calculo calculo,FolhaFuncionario folha)
        {
            Funcionario funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            // The as-cast yields null when the employee's extra information is not payroll
            // information; that null is handed to the helper as is.
            FuncionarioFolhaInformacaoAdicional info = funcionario.GetInformacaoAdicional(Modulo.Folha) as FuncionarioFolhaInformacaoAdicional;
            var salario = funcionarioFolhaHelper.GetSalarioBaseCalculo(info, calculo);
            decimal salarioBase = 0;
            if (salario.TipoSalario == TipoSalario.PorTipoInfoFolha)
            {
                FolhaFuncionarioInfoFiltro filtroInformacoes = new FolhaFuncionarioInfoFiltro();
                filtroInformacoes.AdicionaCalculo(folha.IdCalculo);
                filtroInformacoes.AdicionaFuncionario(folha.IdFuncionario);
                filtroInformacoes.AdicionaTipoInformacao(TipoInformacaoFolha.Valor);
                filtroInformacoes.AdicionaTipoInformacao(TipoInformacaoFolha.Percentual);
                // Both competence bounds equal the sheet's competence, so only entries of that
                // single month are summed.
                filtroInformacoes.CompetenciaInicial = folha.Competencia;
                filtroInformacoes.CompetenciaFinal = folha.Competencia;
                FolhaFuncionarioInfo[] folhaInfos = folhaFuncionarioBiz.BuscaInformacoesFolha(filtroInformacoes);
                salarioBase = folhaInfos.Sum(x => x.GetSomaTipoValor(TipoValorInformacaoFolha.Valor));
            }
            else
            {
                salarioBase = salario.ValorSalario;
            }
            return salarioBase;
        }
    }
}
