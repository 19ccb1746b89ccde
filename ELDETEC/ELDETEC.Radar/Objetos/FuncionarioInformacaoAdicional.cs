namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Base das informações de um empregado que um módulo guarda à parte (Funcionario.GetInformacaoAdicional).
    /// </summary>
    public abstract class FuncionarioInformacaoAdicional
    {
        public uint IdFuncionario { get; set; }
    }
}
