namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// O processo cujos campos extras o cadastro mostra.
    /// </summary>
    public enum ProcessoIEx
    {
        EFPGrupoTerceiro,
        EFPTerceiroAlimentacao,
        EFPTerceiroAutonomo,
        EFPTerceiroPlanoSaude,
        EFPTerceiroSeguro,
        EFPTerceiroTransporte
    }
}
