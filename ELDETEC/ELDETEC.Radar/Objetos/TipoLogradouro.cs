/*
 * Street types; only Praca has a Description, which gives the accented name Praça.
 */
using System.ComponentModel;

namespace ELDETEC.Radar.Objetos
{
    public enum TipoLogradouro
    {
        Nenhum,
        Rua,
        Avenida,
        [Description("Praça")]
        Praca,
        Travessa,
        Rodovia,
        Estrada
    }
}
