using ELDETEC.Helpers;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Biz
{
    /// <summary>
    /// Os empregados da empresa: Funcionarios.xml.
    /// </summary>
    public class FuncionarioBiz
    {
        public FuncionarioBiz(AbreEmpresaResult empresa)
        {
            Empresa = empresa;
        }

        public AbreEmpresaResult Empresa { get; set; }

        /// <summary>
        /// Todos os empregados da empresa, demitidos inclusive.
        /// </summary>
        public Funcionario[] Busca()
        {
            var funcionarios = ArquivoXmlHelper.LeLista<Funcionario>(Empresa.GetArquivo("Funcionarios.xml")).ToArray();
            foreach (var funcionario in funcionarios)
                funcionario.Empresa = Empresa;
            return funcionarios;
        }
    }
}
