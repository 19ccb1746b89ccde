/*
 * Kinship of a dependant, each value with a Description label.
 */
using System.ComponentModel;

namespace ELDETEC.Radar.Folha.Objetos
{
    public enum Parentesco
    {
        [Description("Filho(a)")] Filho,
        [Description("Cônjuge")] Conjuge,
        [Description("Enteado(a)")] Enteado,
        [Description("Pai/Mãe")] Pais,
        [Description("Outro")] Outro
    }
}
