using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    public class CooperativaTrabalho : PrestadorServico
    {
        /// <summary>
        /// A fração do valor bruto que forma a base do INSS (0,15 = 15 %).
        /// </summary>
        public decimal ValorBrutoConsiderar { get; set; }

        public override TipoTerceiro GetTipoTerceiro()
        {
            return TipoTerceiro.CooperativaTrabalho;
        }

        public override IEnumerable<TipoInscricao> GetTiposInscricoes()
        {
            return SomenteCnpj();
        }
    }
}
