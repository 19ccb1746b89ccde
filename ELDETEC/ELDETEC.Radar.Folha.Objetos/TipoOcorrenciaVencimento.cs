/*
 * Kinds of expiry occurrences. Several come as a pair of a plain value and an Empregado value:
 * experience, fixed-term contract, dependant and additional dependant.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    public enum TipoOcorrenciaVencimento
    {
        Experiencia,
        ExperienciaEmpregado,
        Aso,
        ContratoPrazoDeterminado,
        ContratoPrazoDeterminadoEmpregado,
        Estabilidade,
        Dependente,
        DependenteEmpregado,
        Ferias,
        SindicatoFilia,
        SindicatoSegue,
        DependenteAdicional,
        DependenteAdicionalEmpregado,
        CarteiraEstrangeira,
        DocumentoSalarioFamilia
    }
}
