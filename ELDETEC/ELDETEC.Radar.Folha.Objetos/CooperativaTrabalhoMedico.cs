/*
 * Medical work cooperative; it changes only the reported TipoTerceiro and inherits everything
 * else.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    public class CooperativaTrabalhoMedico : CooperativaTrabalho
    {
        public override TipoTerceiro GetTipoTerceiro()
        {
            return TipoTerceiro.CooperativaTrabalhoMedico;
        }
    }
}
