/*
 * Payroll totals of one employee: FGTS accumulated and value, IRRF base and rate, and the INSS
 * base beside separate monthly, holiday, 13th, termination and holiday-return bases.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    public class TotalizadorFolha
    {
        public decimal AcumuladoFGTS { get; set; }
        public decimal ValorFGTS { get; set; }
        public decimal BaseIRRF { get; set; }
        public decimal AliquotaIRRF { get; set; }
        public decimal BaseINSS { get; set; }
        public decimal BaseINSS_Mensal { get; set; }
        public decimal BaseINSS_Ferias { get; set; }
        public decimal BaseINSS_13 { get; set; }
        public decimal BaseINSS_Rescisao { get; set; }
        public decimal BaseINSS_FeriasDevolucao { get; set; }
    }
}
