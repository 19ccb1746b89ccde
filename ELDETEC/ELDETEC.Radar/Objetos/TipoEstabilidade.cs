namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Tipo de estabilidade no emprego (tabela da instalação TipoEstabilidade.xml).
    /// </summary>
    public class TipoEstabilidade
    {
        public ushort Codigo { get; set; }

        public string Descricao { get; set; }
    }
}
