/*
 * These are the modules a company can have; RadarInterop lists the installed companies per module.
 */
namespace ELDETEC.Radar
{
    public enum Modulo
    {
        Empresa,
        Folha,
        Ponto,
        PortalPromotions,
        VisaoGerente
    }
}
