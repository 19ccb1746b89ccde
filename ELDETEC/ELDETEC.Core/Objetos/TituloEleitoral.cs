/*
 * Voter registration record: the number is stored as text, and zone and section as unsigned
 * integers.
 */
namespace ELDETEC.Objetos
{
    public class TituloEleitoral
    {
        public string Numero { get; set; }
        public uint Zona { get; set; }
        public uint Secao { get; set; }
    }
}
