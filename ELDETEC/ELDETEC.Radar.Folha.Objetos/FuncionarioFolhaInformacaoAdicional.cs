using System.Linq;
using ELDETEC.Helpers;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// As informações do empregado próprias da Folha (Funcionario.GetInformacaoAdicional(Modulo.Folha)).
    /// </summary>
    public class FuncionarioFolhaInformacaoAdicional : FuncionarioInformacaoAdicional
    {
        public FuncionarioFolhaInformacaoAdicional(Funcionario funcionario)
            : base(funcionario)
        {
        }

        /// <summary>
        /// Os dependentes do empregado, de Dependentes.xml da empresa de que foi lido.
        /// </summary>
        public Dependente[] GetDependentes()
        {
            return ArquivoXmlHelper.LeLista<Dependente>(Funcionario.Empresa.GetArquivo("Dependentes.xml"))
                .Where(x => x.IdFuncionario == Funcionario.Id).ToArray();
        }
    }
}
