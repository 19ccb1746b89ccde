using System.IO;
using ELDETEC.Helpers;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Data
{
    /// <summary>
    /// A conta de e-mail da instalação: InformacaoContaEMail.xml no diretório da instalação.
    /// </summary>
    public class EMailDataService
    {
        public static readonly EMailDataService Instance = new EMailDataService();

        /// <summary>
        /// A conta, ou null quando não está configurada.
        /// </summary>
        public InformacaoContaEMail Le()
        {
            var diretorio = RadarInstalacao.GetDiretorioInstalacao();
            return diretorio == null ? null : ArquivoXmlHelper.Le<InformacaoContaEMail>(Path.Combine(diretorio, "InformacaoContaEMail.xml"));
        }
    }
}
