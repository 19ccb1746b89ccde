/*
 * Individual-contributor third party. On top of the provider data, it holds personal and
 * SEFIP-related fields and reports its own TipoTerceiro.
 */
using System;
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    public class ContribuinteIndividual : PrestadorServico
    {
        public TipoContribuinteIndividual TipoContribuinte { get; set; }

        public string RG { get; set; }

        /// <summary>
        /// DateTime is not nullable, so an unset date stays DateTime.MinValue.
        /// </summary>
        public DateTime DataNascimento { get; set; }

        public string Cargo { get; set; }

        public string CategoriaSEFIP { get; set; }

        public string Ocorrencia { get; set; }

        public string Transportador { get; set; }

        public override TipoTerceiro GetTipoTerceiro()
        {
            return TipoTerceiro.ContribuinteIndividual;
        }

        public override IEnumerable<TipoInscricao> GetTiposInscricoes()
        {
            // Allows either no registration or a CPF, with Nenhum listed first.
            return new[] { TipoInscricao.Nenhum, TipoInscricao.Cpf };
        }
    }
}
