/*
 * Kind of value in a payroll information entry. Only Valor exists, and GetSomaTipoValor matches on
 * it.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    public enum TipoValorInformacaoFolha
    {
        Valor
    }
}
