/*
 * Insurance third party: reports kind Seguro and accepts only no registration or a CNPJ.
 */
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    public class Seguro : PrestadorServico
    {
        public override TipoTerceiro GetTipoTerceiro()
        {
            return TipoTerceiro.Seguro;
        }

        public override IEnumerable<TipoInscricao> GetTiposInscricoes()
        {
            return SomenteCnpj();
        }
    }
}
