/*
 * Builds one HTML pay slip per employee of a payroll calculation across one or more companies and
 * sends all of them in one email. For each company, the generator is switched to that company. The
 * selected employees are then read in Codigo order, along with the calculations matching the
 * filter's competence, calculation competence and payroll type. Each employee with a matching
 * calculation and stored payroll becomes a document through Gera. Employees without either are
 * skipped.
 */
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Relatorio.Leiaute;

namespace ELDETEC.Radar.Folha.Relatorio.Leiaute
{
    /// <summary>
    /// O recibo de pagamento dos empregados de um cálculo, gerado pelo leiaute e enviado por e-mail.
    /// Stand-in do renderizador de leiautes da suíte: o documento é HTML simples (GeradorLeiautes).
    /// </summary>
    public static class DocumentoReciboPagamento
    {
        /// <summary>
        /// The first two fields are matched with Equals against a calculation's Competencia and
        /// CompetenciaCalculo. IdEmpregados must be non-null, since Contains is called on it.
        /// </summary>
        public class FiltroReciboPagamento
        {
            public Competencia CompetenciaCalculo { get; set; }
            public Competencia Competencia { get; set; }
            public AbreEmpresaResult[] Empresas { get; set; }
            public uint[] IdEmpregados { get; set; }
            public TipoFolha TipoFolha { get; set; }
            public TipoOrdenacaoFuncionario OrdenacaoFuncionario { get; set; }
        }

        public static bool EncaminharEmail(IGeradorLeiaute gerador, FiltroReciboPagamento filtro, string modelo, string de, string assunto, string mensagem, string[] para)
        {
            var documentos = new List<string>();
            foreach (var empresa in filtro.Empresas)
            {
                // The generator is switched before this company's slips are rendered, so every
                // slip uses its own company.
                gerador.TrocaEmpresa(empresa);
                var funcionarios = new FuncionarioBiz(empresa).Busca().Where(f => filtro.IdEmpregados.Contains(f.Id)).OrderBy(f => f.Codigo);
                // Each calculation must match all three: competence, calculation competence and
                // payroll type.
                var calculos = new CalculoBiz { Empresa = empresa }.Busca(new CalculoFiltro())
                    .Where(c => c.Competencia.Equals(filtro.Competencia) && c.CompetenciaCalculo.Equals(filtro.CompetenciaCalculo) && c.TipoFolha == filtro.TipoFolha);
                var folhaBiz = new FolhaFuncionarioBiz { Empresa = empresa };
                var eventoBiz = new EventoBiz { Empresa = empresa };

                foreach (var funcionario in funcionarios)
                {
                    // The first matching calculation that lists the employee is used; an employee
                    // in none of them gets no slip.
                    var calculo = calculos.FirstOrDefault(c => c.Funcionarios.Contains(funcionario.Id));
                    var folha = calculo == null ? null : folhaBiz.Le(funcionario.Id, calculo);
                    if (folha != null)
                        documentos.Add(Gera(gerador, calculo, funcionario, folha, eventoBiz));
                }
            }
            return EnvioDocumento.Envia(de, para, assunto, mensagem, gerador.Sigla, documentos);
        }

        /// <summary>
        /// Renders one slip. It totals earnings and deductions from the payroll's calculated events
        /// and lists every known event in a table.
        /// </summary>
        private static string Gera(IGeradorLeiaute gerador, Calculo calculo, Funcionario funcionario, FolhaFuncionario folha, EventoBiz eventoBiz)
        {
            // Events missing from the event table are dropped. The rest are ordered by type, then
            // by code.
            var eventos = folha.GetEventosCalculados()
                .Select(e => new { calculado = e, evento = eventoBiz.Le(e.IdEvento, calculo.CompetenciaTabela) })
                .Where(x => x.evento != null)
                .OrderBy(x => x.evento.Tipo).ThenBy(x => x.evento.Codigo)
                .ToList();
            // Both Provento and Base events count as earnings.
            var vencimentos = eventos.Where(x => x.evento.Tipo == TipoEvento.Provento || x.evento.Tipo == TipoEvento.Base).Sum(x => x.calculado.ValorCalculado);
            // Net pay is earnings minus deductions. For example, earnings of 3000,00 and
            // deductions of 330,00 give a net of 2.670,00.
            var descontos = eventos.Where(x => x.evento.Tipo == TipoEvento.Desconto).Sum(x => x.calculado.ValorCalculado);

            var campos = new Dictionary<string, string>
            {
                { "Competência", calculo.Competencia.ParaMesAno().ToString() },
                { "Tipo", calculo.TipoFolha.GetDescricao() },
                { "Pagamento", folha.DataPagamento.ToString("dd/MM/yyyy") },
                { "Empregado", string.Format("{0} - {1}", funcionario.Codigo, funcionario.Nome) },
                { "Total de vencimentos", EnvioDocumento.Valor(vencimentos) },
                { "Total de descontos", EnvioDocumento.Valor(descontos) },
                { "Líquido", EnvioDocumento.Valor(vencimentos - descontos) }
            };
            // Each amount goes in the Vencimentos or Descontos column by event type. An event of
            // any other type is still listed, with both columns blank.
            var linhas = eventos.Select(x => new[]
            {
                x.evento.Codigo.ToString(), x.evento.Descricao, EnvioDocumento.Valor(x.calculado.Referencia),
                x.evento.Tipo == TipoEvento.Provento || x.evento.Tipo == TipoEvento.Base ? EnvioDocumento.Valor(x.calculado.ValorCalculado) : "",
                x.evento.Tipo == TipoEvento.Desconto ? EnvioDocumento.Valor(x.calculado.ValorCalculado) : ""
            });
            // Column headers must match the five cells built for each row above.
            return gerador.GeraHtml(campos, new[] { "Código", "Descrição", "Referência", "Vencimentos", "Descontos" }, linhas);
        }
    }
}
