/*
 * Whether a payroll information entry is an amount or a percentage.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    public enum TipoInformacaoFolha
    {
        Valor,
        Percentual
    }
}
