namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Cargo da empresa (Cargo.xml).
    /// </summary>
    public class Cargo
    {
        public ushort Id { get; set; }
        public string Descricao { get; set; }
        public string CodigoCBO { get; set; }
    }
}
