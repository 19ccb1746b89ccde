/*
 * Holds one value posted to an employee's payroll in a calculation, with its information kind and
 * value kind.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Uma informação lançada na folha de um empregado (FolhaFuncionarioInfo.xml).
    /// </summary>
    public class FolhaFuncionarioInfo
    {
        public uint IdCalculo { get; set; }
        public uint IdFuncionario { get; set; }
        public Competencia Competencia { get; set; }
        public TipoInformacaoFolha TipoInformacao { get; set; }
        public TipoValorInformacaoFolha TipoValor { get; set; }
        public decimal Valor { get; set; }

        /// <summary>
        /// Gives Valor when TipoValor matches and 0 otherwise, so summing this over a list totals
        /// only the requested kind.
        /// </summary>
        public decimal GetSomaTipoValor(TipoValorInformacaoFolha tipoValor)
        {
            return TipoValor == tipoValor ? Valor : 0;
        }
    }
}
