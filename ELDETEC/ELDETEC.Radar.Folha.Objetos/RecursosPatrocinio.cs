/*
 * Sponsorship-resources third party: reports kind RecursosPatrocinio and accepts only no
 * registration or a CNPJ.
 */
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    public class RecursosPatrocinio : PrestadorServico
    {
        public override TipoTerceiro GetTipoTerceiro()
        {
            return TipoTerceiro.RecursosPatrocinio;
        }

        public override IEnumerable<TipoInscricao> GetTiposInscricoes()
        {
            return SomenteCnpj();
        }
    }
}
