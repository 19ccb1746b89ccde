/*
 * Whether an hours movement or balance is a credit or a debit.
 */
namespace ELDETEC.Radar.Ponto.Objetos
{
    public enum TipoOperacao
    {
        Credito,
        Debito
    }
}
