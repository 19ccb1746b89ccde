/*
 * Kinds of payroll run; each Description attribute gives the display text, such as "Adiantamento
 * 13º" for Adiantamento13.
 */
using System.ComponentModel;

namespace ELDETEC.Radar.Objetos
{
    public enum TipoFolha
    {
        [Description("Mensal")] Mensal,
        [Description("Férias")] Ferias,
        [Description("Rescisão")] Rescisao,
        [Description("Adiantamento 13º")] Adiantamento13,
        [Description("13º salário")] Decimo_terceiro
    }
}
