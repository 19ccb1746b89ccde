namespace ELDETEC.Radar.Ponto.Objetos
{
    public class QuantidadeHoras
    {
        /// <summary>Horas em decimal (1,5 = 01:30).</summary>
        public decimal TotalHoras { get; set; }
    }
}
