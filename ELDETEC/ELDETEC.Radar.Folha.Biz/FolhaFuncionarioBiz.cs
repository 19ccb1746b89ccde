/*
 * Looks up employees' computed payrolls and the information entries recorded on them.
 */
using System.Linq;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Biz
{
    /// <summary>
    /// As folhas calculadas dos empregados (FolhaFuncionario.xml) e as informações lançadas nelas
    /// (FolhaFuncionarioInfo.xml).
    /// </summary>
    public class FolhaFuncionarioBiz : BaseBiz
    {
        public FolhaFuncionario Le(uint idFuncionario, Calculo calculo)
        {
            // Matches on both employee and calculation. Returns null when that employee has no
            // payroll in the calculation.
            return LeLista<FolhaFuncionario>().FirstOrDefault(f => f.IdFuncionario == idFuncionario && f.IdCalculo == calculo.Id);
        }

        /// <summary>
        /// Os totalizadores gravados com a folha calculada.
        /// </summary>
        public TotalizadorFolha GetTotalizadorFolha(FolhaFuncionario folha, bool acumulado, TipoFolha tipoFolha)
        {
            return folha.Totalizador;
        }

        /// <summary>
        /// Any empty list in the filter disables its own condition. The competence range is
        /// inclusive at both ends and compared as year-month numbers.
        /// </summary>
        public FolhaFuncionarioInfo[] BuscaInformacoesFolha(FolhaFuncionarioInfoFiltro filtro)
        {
            return LeLista<FolhaFuncionarioInfo>()
                .Where(i => !filtro.Calculos.Any() || filtro.Calculos.Contains(i.IdCalculo))
                .Where(i => !filtro.Funcionarios.Any() || filtro.Funcionarios.Contains(i.IdFuncionario))
                .Where(i => !filtro.TiposInformacao.Any() || filtro.TiposInformacao.Contains(i.TipoInformacao))
                .Where(i => Valor(i.Competencia) >= Valor(filtro.CompetenciaInicial) && Valor(i.Competencia) <= Valor(filtro.CompetenciaFinal))
                .ToArray();
        }

        /// <summary>
        /// Turns a competence into yyyymm so months order correctly across years; for example,
        /// 12/2022 becomes 202212, which is less than 01/2023 at 202301.
        /// </summary>
        private static int Valor(Competencia competencia)
        {
            return competencia.Ano * 100 + competencia.Mes;
        }
    }
}
