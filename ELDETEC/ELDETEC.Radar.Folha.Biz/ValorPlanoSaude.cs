namespace ELDETEC.Radar.Folha.Biz
{
    /// <summary>
    /// Valor pago no ano a um plano de saúde (terceiro) por um beneficiário (ValorPlanoSaude.xml).
    /// </summary>
    public class ValorPlanoSaude
    {
        public ushort AnoCalendario { get; set; }
        public ushort IdPlanoSaude { get; set; }
        public uint IdFuncionario { get; set; }
        public decimal Valor { get; set; }
    }
}
