/*
 * Levels numbered by declaration from 0 (Analfabeto) to 7 (PosGraduacao), so inserting a member
 * renumbers the later ones. Each Description gives the full Portuguese text through
 * EnumHelper.GetDescricao.
 */
using System.ComponentModel;

namespace ELDETEC.Objetos
{
    public enum GrauInstrucao
    {
        [Description("Analfabeto")] Analfabeto,
        [Description("Ensino fundamental incompleto")] FundamentalIncompleto,
        [Description("Ensino fundamental completo")] FundamentalCompleto,
        [Description("Ensino médio incompleto")] MedioIncompleto,
        [Description("Ensino médio completo")] MedioCompleto,
        [Description("Superior incompleto")] SuperiorIncompleto,
        [Description("Superior completo")] SuperiorCompleto,
        [Description("Pós-graduação")] PosGraduacao
    }
}
