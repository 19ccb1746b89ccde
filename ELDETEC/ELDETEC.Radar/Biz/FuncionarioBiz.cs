namespace ELDETEC.Radar.Biz
{
    /// <summary>
    /// Os empregados da empresa (escrito com o domínio dos empregados; aqui só o que o cadastro de terceiros precisa).
    /// </summary>
    public class FuncionarioBiz
    {
        public FuncionarioBiz(AbreEmpresaResult empresa)
        {
            Empresa = empresa;
        }

        public AbreEmpresaResult Empresa { get; set; }
    }
}
