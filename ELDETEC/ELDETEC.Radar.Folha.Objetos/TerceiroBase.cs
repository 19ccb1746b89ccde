using System.Xml.Serialization;

namespace ELDETEC.Radar.Folha.Objetos
{
    [XmlInclude(typeof(PlanoSaude))]
    public abstract class TerceiroBase
    {
        public ushort Id { get; set; }
        public string Nome { get; set; }
    }
}
