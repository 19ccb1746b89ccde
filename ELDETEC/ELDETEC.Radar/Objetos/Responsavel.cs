namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Responsável pelas informações dos documentos da empresa.
    /// </summary>
    public class Responsavel
    {
        public ushort Id { get; set; }
        public string Nome { get; set; }
        public TipoDocumento PrincipalResponsavelInformacao { get; set; }
        public TipoDocumento ResponsavelInformacao { get; set; }
    }
}
