namespace ELDETEC.Objetos
{
    /// <summary>
    /// Um registro escolhido para edição.
    /// </summary>
    public class Registro
    {
        public Registro(object objeto)
        {
            Objeto = objeto;
        }

        public object Objeto { get; private set; }
    }
}
