/*
 * Service-provider third party and base class of the other provider kinds. It holds the
 * registration, address, contact and tax fields, reports kind PrestadorServico and accepts no
 * registration, CNPJ, CPF or CEI. Subclasses override the kind and may narrow the registrations
 * through SomenteCnpj.
 */
using System;
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Um terceiro prestador de serviço; base de todos os tipos de terceiro.
    /// </summary>
    public class PrestadorServico : TerceiroBase
    {
        public TipoInscricao TipoInscricao { get; set; }

        public string NumeroInscricao { get; set; }

        public DateTime DataCEI { get; set; }

        public TipoLogradouro TipoLogradouro { get; set; }

        public string Endereco { get; set; }

        public uint IdConta { get; set; }

        public string Contato { get; set; }

        public string EmailContato { get; set; }

        public string CodigoFPAS { get; set; }

        public string CodigoPagamento { get; set; }

        public decimal RetencaoIR { get; set; }

        public override TipoTerceiro GetTipoTerceiro()
        {
            return TipoTerceiro.PrestadorServico;
        }

        public override IEnumerable<TipoInscricao> GetTiposInscricoes()
        {
            return new[] { TipoInscricao.Nenhum, TipoInscricao.Cnpj, TipoInscricao.Cpf, TipoInscricao.Cei };
        }

        /// <summary>
        /// Shared list for subclasses that take only a CNPJ. Nenhum is kept, so such a record may
        /// still have no registration.
        /// </summary>
        protected static IEnumerable<TipoInscricao> SomenteCnpj()
        {
            return new[] { TipoInscricao.Nenhum, TipoInscricao.Cnpj };
        }
    }
}
