/*
 * One event computed on a payroll, with its reference quantity and resulting amount.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    public class EventoCalculado
    {
        public uint IdEvento { get; set; }
        public decimal Referencia { get; set; }
        public decimal ValorCalculado { get; set; }
    }
}
