namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Um grupo: só classificação e nome; os terceiros ficam abaixo dele na árvore.
    /// </summary>
    public class TerceiroGrupo : TerceiroBase
    {
        public override TipoTerceiro GetTipoTerceiro()
        {
            return TipoTerceiro.Nenhum;
        }
    }
}
