using System.Linq;
using ELDETEC.Helpers;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Ponto.Objetos;

namespace ELDETEC.Radar.Ponto.Biz
{
    /// <summary>
    /// As apurações gravadas da empresa (MovimentoBancoDeHoras.xml).
    /// </summary>
    public class CachedApuracoesDataSource
    {
        private readonly AbreEmpresaResult empresa;

        public CachedApuracoesDataSource(AbreEmpresaResult empresa)
        {
            this.empresa = empresa;
        }

        /// <summary>
        /// As apurações do empregado, somadas às de outra fonte quando informada.
        /// </summary>
        public ApuracoesDataSource GetMergedDataSource(Funcionario funcionario, ApuracoesDataSource outraFonte)
        {
            var movimentos = ArquivoXmlHelper.LeLista<MovimentoBancoDeHoras>(empresa.GetArquivo("MovimentoBancoDeHoras.xml"))
                .Where(m => m.IdFuncionario == funcionario.Id);
            if (outraFonte != null)
                movimentos = movimentos.Concat(outraFonte.Movimentos);
            return new ApuracoesDataSource(movimentos);
        }
    }
}
