using System.IO;
using System.Linq;
using ELDETEC.Helpers;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Data
{
    /// <summary>
    /// Os tipos de estabilidade: tabela da instalação TipoEstabilidade.xml.
    /// </summary>
    public class EstabilidadeDataService
    {
        public static readonly EstabilidadeDataService Instance = new EstabilidadeDataService();

        /// <summary>
        /// Null quando o tipo não existe.
        /// </summary>
        public TipoEstabilidade Le(ushort codigo)
        {
            var diretorio = RadarInstalacao.GetDiretorioInstalacao();
            if (diretorio == null)
                return null;

            return ArquivoXmlHelper.LeLista<TipoEstabilidade>(Path.Combine(diretorio, "TipoEstabilidade.xml")).FirstOrDefault(x => x.Codigo == codigo);
        }
    }
}
