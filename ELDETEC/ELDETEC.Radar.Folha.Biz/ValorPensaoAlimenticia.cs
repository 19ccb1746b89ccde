/*
 * One alimony recipient's name and the amount paid to them.
 */
namespace ELDETEC.Radar.Folha.Biz
{
    public class ValorPensaoAlimenticia
    {
        public string Alimentando { get; set; }
        public decimal Valor { get; set; }
    }
}
