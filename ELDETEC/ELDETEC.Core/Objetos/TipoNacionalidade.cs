/*
 * Nationality kinds, each with Description display text; for example, Naturalizado is shown as
 * "Brasileiro naturalizado".
 */
using System.ComponentModel;

namespace ELDETEC.Objetos
{
    public enum TipoNacionalidade
    {
        [Description("Brasileiro")] Brasileiro,
        [Description("Brasileiro naturalizado")] Naturalizado,
        [Description("Estrangeiro")] Estrangeiro
    }
}
