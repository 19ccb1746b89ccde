/*
 * Payment to a third party. XmlInclude lets XmlSerializer handle the cooperative subclass through
 * this base type.
 */
using System.Xml.Serialization;

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Um pagamento a um terceiro.
    /// </summary>
    [XmlInclude(typeof(PagtoTerceiroCooperativa))]
    public class PagtoTerceiro
    {
        public PagtoTerceiro()
        {
            // INSSBase starts as a zero amount.
            INSSBase = new ValorMonetario();
        }

        public ushort IdTerceiro { get; set; }

        public decimal Valor { get; set; }

        public ValorMonetario INSSBase { get; set; }
    }
}
