/*
 * Individual-contributor kind. The Cooperativa value carries the label "Cooperado".
 */
using System.ComponentModel;

namespace ELDETEC.Radar.Folha.Objetos
{
    public enum TipoContribuinteIndividual
    {
        Nenhum,
        [Description("Autônomo")]
        Autonomo,
        [Description("Cooperado")]
        Cooperativa
    }
}
