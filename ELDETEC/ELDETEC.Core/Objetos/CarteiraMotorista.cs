/*
 * Plain data class holding Numero, Categoria and a Vencimento date, with no checks.
 */
using System;

namespace ELDETEC.Objetos
{
    public class CarteiraMotorista
    {
        public string Numero { get; set; }
        public string Categoria { get; set; }
        public DateTime Vencimento { get; set; }
    }
}
