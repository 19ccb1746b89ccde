namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Base das informações de um empregado próprias de um módulo (Funcionario.GetInformacaoAdicional).
    /// </summary>
    public abstract class FuncionarioInformacaoAdicional
    {
        protected FuncionarioInformacaoAdicional(Funcionario funcionario)
        {
            Funcionario = funcionario;
        }

        public Funcionario Funcionario { get; private set; }
    }
}
