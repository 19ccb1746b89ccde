/*
 * A state with its UF abbreviation, name and country; MunicipioBiz.LeEstado finds one by UF.
 */
namespace ELDETEC.Radar.Objetos
{
    public class Estado
    {
        public string UF { get; set; }
        public string Nome { get; set; }
        public string Pais { get; set; }
    }
}
