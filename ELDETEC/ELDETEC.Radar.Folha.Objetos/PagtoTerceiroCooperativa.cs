namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Um pagamento a uma cooperativa de trabalho.
    /// </summary>
    public class PagtoTerceiroCooperativa : PagtoTerceiro
    {
        public decimal ValorMateriaisEquipamentos { get; set; }

        public decimal ValorServicos { get; set; }

        public decimal ValorDeducoes { get; set; }
    }
}
