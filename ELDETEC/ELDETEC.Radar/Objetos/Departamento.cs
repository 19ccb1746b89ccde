/*
 * A company department, identified by Id and described by Descricao.
 */
namespace ELDETEC.Radar.Objetos
{
    public class Departamento
    {
        public uint Id { get; set; }
        public string Descricao { get; set; }
    }
}
