namespace ELDETEC.Importacao
{
    /// <summary>
    /// Um campo que pode ser importado: o código do campo e a propriedade (caminho com pontos, ex. "INSSBase.Vlr")
    /// do objeto que recebe o valor.
    /// </summary>
    public class CampoDisponivelReflection
    {
        public CampoDisponivelReflection()
        { }

        public CampoDisponivelReflection(int codigo, string propriedade)
        {
            Codigo = codigo;
            Propriedade = propriedade;
        }

        public int Codigo { get; set; }

        public string Propriedade { get; set; }
    }
}
