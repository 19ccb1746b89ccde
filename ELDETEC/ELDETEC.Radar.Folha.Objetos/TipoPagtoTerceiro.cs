/*
 * Third-party payment kinds, each with a Description label: individual contributor, labour
 * cooperative or rural producer.
 */
using System.ComponentModel;

namespace ELDETEC.Radar.Folha.Objetos
{
    public enum TipoPagtoTerceiro
    {
        [Description("Contribuinte Individual")]
        ContribuinteIndividual,
        [Description("Cooperativa de Trabalho")]
        CooperativaTrabalho,
        [Description("Produtor Rural")]
        ProdutorRural
    }
}
