namespace ELDETEC.Radar.Folha.Objetos
{
    public class PlanoSaude : TerceiroBase
    {
        public string NumeroInscricao { get; set; }
    }
}
