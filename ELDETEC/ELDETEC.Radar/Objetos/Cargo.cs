namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Cargo da empresa (Cargos.xml).
    /// </summary>
    public class Cargo
    {
        public uint Id { get; set; }

        public string Descricao { get; set; }
    }
}
