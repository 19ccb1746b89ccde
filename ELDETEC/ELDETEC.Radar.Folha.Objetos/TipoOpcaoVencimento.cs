/*
 * Marked Flags, so values combine bitwise. Documento is 1.
 */
using System;

namespace ELDETEC.Radar.Folha.Objetos
{
    [Flags]
    public enum TipoOpcaoVencimento
    {
        Documento = 1
    }
}
