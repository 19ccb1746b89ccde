namespace ELDETEC.Importacao
{
    /// <summary>
    /// Um campo colocado no formato de importação (uma coluna do arquivo).
    /// </summary>
    public class CampoEscolhido
    {
        public CampoEscolhido()
        { }

        public CampoEscolhido(int codigo)
        {
            Codigo = codigo;
        }

        public int Codigo { get; set; }
    }
}
