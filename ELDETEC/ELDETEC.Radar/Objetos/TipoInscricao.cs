/*
 * Registration kinds; Nenhum has no Description, and the others carry their display abbreviation.
 */
using System.ComponentModel;

namespace ELDETEC.Radar.Objetos
{
    public enum TipoInscricao
    {
        Nenhum,
        [Description("CNPJ")]
        Cnpj,
        [Description("CPF")]
        Cpf,
        [Description("CEI")]
        Cei
    }
}
