/*
 * Kind of payroll event: earning, deduction or base.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    public enum TipoEvento
    {
        Provento,
        Desconto,
        Base
    }
}
