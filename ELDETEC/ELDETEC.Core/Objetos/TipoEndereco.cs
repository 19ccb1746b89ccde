/*
 * Address kinds, residential or commercial, each with Description display text.
 */
using System.ComponentModel;

namespace ELDETEC.Objetos
{
    public enum TipoEndereco
    {
        [Description("Residencial")] Residencial,
        [Description("Comercial")] Comercial
    }
}
