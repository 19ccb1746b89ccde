/*
 * Event data carrying one object, set in the constructor and read-only afterwards.
 */
using System;

namespace ELDETEC.Objetos
{
    public class RegistroEventArgs : EventArgs
    {
        public RegistroEventArgs(object registro)
        {
            Registro = registro;
        }

        public object Registro { get; private set; }
    }
}
