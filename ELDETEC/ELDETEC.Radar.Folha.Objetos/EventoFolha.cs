namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Um evento (verba) da folha (EventoFolha.xml).
    /// </summary>
    public class EventoFolha
    {
        public uint Id { get; set; }
        public ushort Codigo { get; set; }
        public string Descricao { get; set; }
        public TipoEvento Tipo { get; set; }
    }
}
