using System.Linq;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Biz
{
    public class CalculoBiz : BaseBiz
    {
        public Calculo Le(uint id)
        {
            return LeLista<Calculo>().FirstOrDefault(c => c.Id == id);
        }

        /// <summary>
        /// Os cálculos que atendem ao filtro: com algum dos empregados, pagos entre as datas e cujo
        /// período de ponto cruza o período pedido; em ordem de pagamento.
        /// </summary>
        public Calculo[] Busca(CalculoFiltro filtro)
        {
            return LeLista<Calculo>()
                .Where(c => !filtro.Funcionarios.Any() || c.Funcionarios.Intersect(filtro.Funcionarios).Any())
                .Where(c => filtro.IncluirRescisao || c.TipoFolha != TipoFolha.Rescisao)
                .Where(c => filtro.DataPagamentoInicial == null || c.Pagamento >= filtro.DataPagamentoInicial)
                .Where(c => filtro.DataPagamentoFinal == null || c.Pagamento <= filtro.DataPagamentoFinal)
                .Where(c => filtro.FimPeriodoPonto == null || c.InicioPonto <= filtro.FimPeriodoPonto)
                .Where(c => filtro.InicioPeriodoPonto == null || c.FinalPonto >= filtro.InicioPeriodoPonto)
                .OrderBy(c => c.Pagamento)
                .ToArray();
        }
    }
}
