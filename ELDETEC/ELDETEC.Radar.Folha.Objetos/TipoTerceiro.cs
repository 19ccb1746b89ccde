/*
 * Kind of third-party record, as returned by GetTipoTerceiro of the third-party classes. The named
 * values carry Description labels.
 */
using System.ComponentModel;

namespace ELDETEC.Radar.Folha.Objetos
{
    public enum TipoTerceiro
    {
        /// <summary>
        /// Has no label. TerceiroGrupo returns it, because a group is not itself a third party.
        /// </summary>
        Nenhum,
        [Description("Prestador de Serviço")]
        PrestadorServico,
        [Description("Alimentação")]
        Alimentacao,
        [Description("Contribuinte Individual")]
        ContribuinteIndividual,
        [Description("Plano de Saúde")]
        PlanoSaude,
        [Description("Seguro")]
        Seguro,
        [Description("Transporte")]
        Transporte,
        [Description("Cooperativa de Trabalho")]
        CooperativaTrabalho,
        [Description("Cooperativa de Trabalho Médico")]
        CooperativaTrabalhoMedico,
        [Description("Cooperativa de Trabalho Odontológica")]
        CooperativaTrabalhoOdontologica,
        [Description("Produtor Rural")]
        ProdutorRural,
        [Description("Informações de Estágio")]
        InformacoesEstagio,
        [Description("Recursos de Patrocínio")]
        RecursosPatrocinio,
        [Description("Cooperativa de Serviço Médico")]
        CooperativaServicoMedico
    }
}
