/*
 * Health-plan third party: a service provider that reports kind PlanoSaude and accepts only no
 * registration or a CNPJ.
 */
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    public class PlanoSaude : PrestadorServico
    {
        public override TipoTerceiro GetTipoTerceiro()
        {
            return TipoTerceiro.PlanoSaude;
        }

        public override IEnumerable<TipoInscricao> GetTiposInscricoes()
        {
            return SomenteCnpj();
        }
    }
}
