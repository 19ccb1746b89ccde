/*
 * Modeler kinds for a selected layout; Nenhum is the only value.
 */
namespace ELDETEC.Radar.Relatorio.Leiaute
{
    public enum TipoModelador
    {
        Nenhum
    }
}
