/*
 * Document kinds as flags, used by Responsavel; Nenhum is zero, meaning no document.
 */
using System;

namespace ELDETEC.Radar.Objetos
{
    [Flags]
    public enum TipoDocumento
    {
        Nenhum = 0,
        ComprovanteRendimentos = 1
    }
}
