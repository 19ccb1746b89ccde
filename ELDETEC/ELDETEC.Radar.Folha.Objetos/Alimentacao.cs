/*
 * Food-provider third party; it reports its own TipoTerceiro and returns the base class's
 * SomenteCnpj registration types.
 */
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    public class Alimentacao : PrestadorServico
    {
        public override TipoTerceiro GetTipoTerceiro()
        {
            return TipoTerceiro.Alimentacao;
        }

        public override IEnumerable<TipoInscricao> GetTiposInscricoes()
        {
            return SomenteCnpj();
        }
    }
}
