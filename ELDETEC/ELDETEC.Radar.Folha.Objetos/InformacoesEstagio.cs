/*
 * Internship-information third party: adds two flags to a service provider, reports kind
 * InformacoesEstagio and accepts only no registration or a CNPJ.
 */
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    public class InformacoesEstagio : PrestadorServico
    {
        public bool AgenteIntegracao { get; set; }

        public bool InstituicaoEnsino { get; set; }

        public override TipoTerceiro GetTipoTerceiro()
        {
            return TipoTerceiro.InformacoesEstagio;
        }

        public override IEnumerable<TipoInscricao> GetTiposInscricoes()
        {
            return SomenteCnpj();
        }
    }
}
