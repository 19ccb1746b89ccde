using System;
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Ponto.Objetos;

namespace ELDETEC.Radar.Ponto.Biz
{
    /// <summary>
    /// Consulta do que foi apurado no ponto: marcações e banco de horas de um período.
    /// </summary>
    public class BuscaInfoApuracaoBiz : BaseBiz
    {
        public MarcacaoBiz MarcacaoBiz
        {
            get { return new MarcacaoBiz(Empresa); }
        }

        public void SetPeriodoApuracao(DateTime inicio, DateTime fim)
        {
            if (inicio > fim)
                throw new ArgumentException("O início do período de apuração é posterior ao fim.");
        }

        /// <summary>
        /// O empregado tem banco de horas em vigor no período: algum movimento até o fim dele.
        /// </summary>
        public bool PossuiBancoDeHorasVigente(Funcionario funcionario, DateTime inicio, DateTime fim)
        {
            return new CachedApuracoesDataSource(Empresa).GetMergedDataSource(funcionario, null).Movimentos.Any(m => m.Data <= fim);
        }

        public IEnumerable<MovimentoBancoDeHoras> GetMovimentosESaldosBH(ApuracoesDataSource fonte, DateTime inicio, DateTime fim)
        {
            return fonte.Movimentos.Where(m => m.Data >= inicio && m.Data <= fim).OrderBy(m => m.Data).ToList();
        }

        public IEnumerable<Marcacao> GetMarcacoesDoDia(Funcionario funcionario, DateTime dia)
        {
            return MarcacaoBiz.Busca(funcionario.Id, dia);
        }
    }
}
