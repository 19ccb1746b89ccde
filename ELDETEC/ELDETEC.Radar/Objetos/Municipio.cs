/*
 * A municipality with its UF; MunicipioBiz.Le returns an empty one for unknown Ids.
 */
namespace ELDETEC.Radar.Objetos
{
    public class Municipio
    {
        public uint Id { get; set; }
        public string Nome { get; set; }
        public string UF { get; set; }
    }
}
