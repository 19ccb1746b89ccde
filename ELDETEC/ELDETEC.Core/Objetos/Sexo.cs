/*
 * Sex values, each carrying Portuguese display text in a Description attribute.
 */
using System.ComponentModel;

namespace ELDETEC.Objetos
{
    public enum Sexo
    {
        [Description("Masculino")] Masculino,
        [Description("Feminino")] Feminino
    }
}
