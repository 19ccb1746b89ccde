using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Biz.Helpers
{
    public class FuncionarioFolhaHelper
    {
        private readonly AbreEmpresaResult empresa;

        public FuncionarioFolhaHelper(AbreEmpresaResult empresa)
        {
            this.empresa = empresa;
        }

        /// <summary>
        /// O salário do empregado: fixo quando a folha o guarda assim, senão o das informações da folha.
        /// </summary>
        public SalarioBaseCalculo GetSalarioBaseCalculo(FuncionarioFolhaInformacaoAdicional informacao, Calculo calculo)
        {
            if (informacao == null)
                return new SalarioBaseCalculo { TipoSalario = TipoSalario.PorTipoInfoFolha };
            return new SalarioBaseCalculo { TipoSalario = informacao.TipoSalario, ValorSalario = informacao.Salario };
        }
    }
}
