namespace ELDETEC.Radar.Objetos
{
    public class Cargo
    {
        public ushort Id { get; set; }
        public string Descricao { get; set; }
        public string CodigoCBO { get; set; }
    }
}
