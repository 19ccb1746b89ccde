using System.Linq;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Biz
{
    public class FuncionarioBiz : BaseBiz
    {
        public FuncionarioBiz()
        {
        }

        public FuncionarioBiz(AbreEmpresaResult empresa) : base(empresa)
        {
        }

        /// <summary>
        /// Todos os empregados da empresa.
        /// </summary>
        public Funcionario[] Busca()
        {
            var funcionarios = LeLista<Funcionario>().ToArray();
            foreach (var funcionario in funcionarios)
                funcionario.Empresa = Empresa;
            return funcionarios;
        }

        /// <summary>
        /// O empregado com o código dado, ou null.
        /// </summary>
        public Funcionario Existe(uint codigo)
        {
            return Busca().FirstOrDefault(f => f.Codigo == codigo);
        }

        /// <summary>
        /// Grava o empregado no lugar do registro de mesmo Id (ou o acrescenta).
        /// </summary>
        public void Grava(ref Funcionario funcionario)
        {
            var id = funcionario.Id;
            var funcionarios = LeLista<Funcionario>();
            var indice = funcionarios.FindIndex(f => f.Id == id);
            if (indice < 0)
                funcionarios.Add(funcionario);
            else
                funcionarios[indice] = funcionario;
            GravaLista(funcionarios);
        }
    }
}
