namespace ELDETEC.Radar.Folha.Objetos
{
    public enum TipoSalario
    {
        /// <summary>O salário é o que as informações da folha lançam.</summary>
        PorTipoInfoFolha,
        Fixo
    }
}
