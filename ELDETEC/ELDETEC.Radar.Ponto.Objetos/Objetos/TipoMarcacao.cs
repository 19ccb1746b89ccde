/*
 * Punch kind. Only Automatica is defined.
 */
namespace ELDETEC.Radar.Ponto.Objetos
{
    public enum TipoMarcacao
    {
        Automatica
    }
}
