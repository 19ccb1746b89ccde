/*
 * Each Description gives accented display text through EnumHelper.GetDescricao; for example, Viuvo
 * reads "Viúvo".
 */
using System.ComponentModel;

namespace ELDETEC.Objetos
{
    public enum EstadoCivil
    {
        [Description("Solteiro")] Solteiro,
        [Description("Casado")] Casado,
        [Description("Divorciado")] Divorciado,
        [Description("Viúvo")] Viuvo,
        [Description("União estável")] UniaoEstavel
    }
}
