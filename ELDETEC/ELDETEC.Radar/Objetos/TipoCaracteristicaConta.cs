/*
 * Account traits as flags; Normal and Dependente can be combined as the value 3.
 */
using System;

namespace ELDETEC.Radar.Objetos
{
    [Flags]
    public enum TipoCaracteristicaConta
    {
        Normal = 1,
        Dependente = 2
    }
}
