/*
 * Phone number, with the DDD area code and the number kept as separate strings.
 */
namespace ELDETEC.Objetos
{
    public class Telefone
    {
        public string DDD { get; set; }
        public string Numero { get; set; }
    }
}
