/*
 * Builds an employee's time records and records web punches. The constructor loads today's
 * calculation periods once, and DataInicial and DataFinal expose the first period's bounds.
 * ObterMarcacoes sets the period, loads the hour-bank movements once, and then builds one row per
 * day of employment in the range. Marcar saves a punch only when the last accepted one for the
 * same company and employee is at least a minute old. The employee is read from the web session in
 * every method, so a live HttpContext with "funcionario" set is required.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using ELDETEC;
using ELDETEC.Radar;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Ponto.Biz;
using ELDETEC.Radar.Ponto.Objetos;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using RadarWebNetMVC.Helpers;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Servicos
{
    public class ConsultaPontoService
    {
        /// <summary>
        /// Last accepted punch time per company and employee id, shared by every request in the
        /// process, so the one-minute spacing holds across sessions and instances of this service.
        /// Entries are never removed.
        /// </summary>
        private static readonly IDictionary<string, DateTime> UltimasMarcacoes = new Dictionary<string, DateTime>();
        private readonly BuscaInfoApuracaoBiz buscaInfoApuracaoBiz;
        private readonly AbreEmpresaResult empresa;
        private readonly CalculoBiz calculoBiz;
        /// <summary>
        /// These are today's calculation periods, fetched in the constructor and never refreshed
        /// for the life of this instance.
        /// </summary>
        private readonly IEnumerable<Calculo> calculos;

        public ConsultaPontoService(BuscaInfoApuracaoBiz buscaInfoApuracaoBiz, AbreEmpresaResult empresa, CalculoBiz calculoBiz)
        {
            this.buscaInfoApuracaoBiz = buscaInfoApuracaoBiz;
            this.empresa = empresa;
            this.calculoBiz = calculoBiz;
            // This must run after calculoBiz is assigned, because BuscaCalculos uses it.
            calculos = BuscaCalculos();
        }

        public MarcacoesApuradasModel ObterMarcacoes(DateTime dataInicial, DateTime dataFinal)
        {
            try
            {
                // If the period cannot be set, null is returned instead of a model, so callers
                // must check for null.
                buscaInfoApuracaoBiz.SetPeriodoApuracao(dataInicial, dataFinal);
            }
            catch(Exception)
            {
                return null;
            }
            var funcionario = (Funcionario)System.Web.HttpContext.Current.Session["funcionario"];

            var marcacoes = new List<MarcacaoApuradaModel>();
            var temBanco = buscaInfoApuracaoBiz.PossuiBancoDeHorasVigente(funcionario, dataInicial, dataFinal);
            var model = new MarcacoesApuradasModel { Marcacoes = marcacoes, TemBanco = temBanco };
            // Movements and balances for the whole range are fetched once here, and each day's row
            // filters them.
            var dataSource = new CachedApuracoesDataSource(empresa);
            var calculoBhDataSource = dataSource.GetMergedDataSource(funcionario, null);
            var movimentos = buscaInfoApuracaoBiz.GetMovimentosESaldosBH(calculoBhDataSource, dataInicial, dataFinal);

            // Both ends are inclusive: from the 1st to the 3rd gives three iterations, less any
            // days outside the employment.
            for (DateTime data = dataInicial; data <= dataFinal; data = data.AddDays(1))
            {
                if (DiaValidoParaApuracao(data))
                {
                    marcacoes.Add(GetRegistroParaData(data, movimentos));
                }
            }
            return model;
        }

        public DateTime Marcar(DateTime hora)
        {
            var funcionario = (Funcionario)System.Web.HttpContext.Current.Session["funcionario"];
            // The saved record drops the seconds, but the dictionary below keeps the full time.
            var marcacao = new Marcacao
            {
                IdFuncionario =  funcionario.Id,
                Data = WebHelper.GetHoraSemSegundos(hora),
                Tipo = TipoMarcacao.Automatica
            };
            // The company name and employee id form the key, for example "EMP/42", so equal ids in
            // different companies do not collide.
            var chaveFuncionario = empresa.Empresa + "/" + funcionario.Id;

            // One request at a time checks, records and saves, so two punches cannot slip through
            // together and the shared dictionary is not written concurrently.
            lock (UltimasMarcacoes)
            {
                if (UltimasMarcacoes.ContainsKey(chaveFuncionario))
                {
                    // With a last punch at 10:00:30, a punch at 10:01:30 is accepted and one at
                    // 10:01:29 is refused.
                    if (UltimasMarcacoes[chaveFuncionario] <= hora.AddMinutes(-1))
                    {
                        UltimasMarcacoes[chaveFuncionario] = hora;
                        buscaInfoApuracaoBiz.MarcacaoBiz.Adiciona(marcacao);
                    }
                    else
                    {
                        // Nothing is saved and the stored time is unchanged when this throws.
                        throw new Exception("Espere 1 minuto antes de fazer outra marcação.");
                    }
                }
                else
                {

                    // The first punch after the process starts is always accepted.
                    UltimasMarcacoes.Add(chaveFuncionario, hora);
                    buscaInfoApuracaoBiz.MarcacaoBiz.Adiciona(marcacao);
                }
            }

            // The caller gets back the time it passed in, seconds included, not the truncated time
            // that was saved.
            return hora;
        }

        /// <summary>
        /// Both bounds of the filter are today's date, so the search is limited to today.
        /// </summary>
        public Calculo[] BuscaCalculos()
        {
            var filtro = new CalculoFiltro();
            filtro.InicioPeriodoPonto = DateTimeHelper.Today;
            filtro.FimPeriodoPonto = DateTimeHelper.Today;

            return calculoBiz.Busca(filtro);
        }

        public DateTime DataInicial()
        {
            // With no calculation for today, both bounds fall back to today.
            if (!calculos.Any())
            {
                return DateTimeHelper.Today;
            }
            // Only the first calculation is used, even if the search returned several.
            return calculos.First().InicioPonto;
        }

        public DateTime DataFinal()
        {
            if (!calculos.Any())
            {
                return DateTimeHelper.Today;
            }
            return calculos.First().FinalPonto;
        }

        private bool DiaValidoParaApuracao(DateTime dia)
        {
            var funcionario = (Funcionario)System.Web.HttpContext.Current.Session["funcionario"];
            // The admission day is itself valid, since only earlier days are excluded.
            if (dia < funcionario.DataAdmissao)
            {
                return false;
            }
            // DateTime.MinValue means no dismissal; otherwise days after the dismissal date are
            // excluded and the dismissal day stays.
            if (funcionario.DataDemissao != DateTime.MinValue && dia > funcionario.DataDemissao)
            {
                return false;
            }
            return true;
        }

        private MarcacaoApuradaModel GetRegistroParaData(DateTime data, IEnumerable<MovimentoBancoDeHoras> movimentos)
        {
            var funcionario = (Funcionario)System.Web.HttpContext.Current.Session["funcionario"];
            var marcacoesDoDia = buscaInfoApuracaoBiz.GetMarcacoesDoDia(funcionario, data);
            // The punches are joined with spaces as hh:mm, for example "08:00 12:00 13:00 17:00".
            var horas = string.Join(" ", marcacoesDoDia.Select(x => TimeSpanToString(x.Data.TimeOfDay)));
            var registro = new MarcacaoApuradaModel
            {
                Data = data.ToString("dd/MM/yyyy"),
                DiaDaSemana = data.ToString("dddd"),
                Marcacoes = horas
            };
            // This is exact DateTime equality, so a movement counts only if its date carries the
            // same time of day as the loop value.
            var movimentosDoDia = movimentos.Where(x => x.Data == data).ToList();
            // TotalDia adds credits and subtracts debits: a 2h credit and a 0.5h debit give 1h30.
            // Saldo is overwritten on each pass, so the last movement's balance is kept.
            foreach(var movimento in movimentosDoDia)
            {
                if (movimento.TipoOperacao == TipoOperacao.Debito)
                {
                    registro.TotalDia -= movimento.Horas.TotalHoras.ParaTimeSpan();
                }
                else
                {
                    registro.TotalDia += movimento.Horas.TotalHoras.ParaTimeSpan();
                }

                registro.Saldo = movimento.SaldoCompensacao.TotalHoras.ParaTimeSpan();
                if (movimento.TipoOperacaoSaldo == TipoOperacao.Debito)
                {
                    registro.Saldo = -registro.Saldo;
                }
            }

            return registro;
        }

        /// <summary>
        /// Negative spans are flipped and given a leading minus, so -1:30 becomes "-01:30".
        /// </summary>
        private static string TimeSpanToString(TimeSpan ts)
        {
            if (ts < TimeSpan.Zero)
            {
                ts = -ts;
                return ts.ToString(@"-hh\:mm");
            }
            return ts.ToString(@"hh\:mm");
        }
    }
}
