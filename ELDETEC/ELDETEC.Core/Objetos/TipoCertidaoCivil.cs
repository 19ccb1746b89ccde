/*
 * Civil certificate kinds, birth or marriage, each with Description display text.
 */
using System.ComponentModel;

namespace ELDETEC.Objetos
{
    public enum TipoCertidaoCivil
    {
        [Description("Nascimento")] Nascimento,
        [Description("Casamento")] Casamento
    }
}
