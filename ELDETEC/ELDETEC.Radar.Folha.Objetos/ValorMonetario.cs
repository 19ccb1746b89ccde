/*
 * Wraps one decimal monetary amount in Vlr.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    public class ValorMonetario
    {
        public decimal Vlr { get; set; }
    }
}
