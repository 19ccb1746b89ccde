/*
 * Reads and appends expiry notices stored in the company's AvisoVencimento.xml. Instance holds no
 * state, so it can be shared across companies.
 */
using System.Collections.Generic;
using ELDETEC.Helpers;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Data
{
    /// <summary>
    /// Os avisos de vencimento gravados da empresa: AvisoVencimento.xml.
    /// </summary>
    public class AvisoVencimentosDataService
    {
        public static readonly AvisoVencimentosDataService Instance = new AvisoVencimentosDataService();

        private const string Arquivo = "AvisoVencimento.xml";

        public IEnumerable<AvisoVencimento> Busca(AbreEmpresaResult empresa)
        {
            return ArquivoXmlHelper.LeLista<AvisoVencimento>(empresa.GetArquivo(Arquivo));
        }

        /// <summary>
        /// Acrescenta o aviso aos gravados.
        /// </summary>
        public void Grava(AbreEmpresaResult empresa, AvisoVencimento aviso)
        {
            // Grava rewrites the whole file: it reads the full list, adds one item and saves all
            // of it. A notice equal to one already stored is still appended, because List.Add does
            // not check Equals.
            var avisos = ArquivoXmlHelper.LeLista<AvisoVencimento>(empresa.GetArquivo(Arquivo));
            avisos.Add(aviso);
            ArquivoXmlHelper.Grava(empresa.GetArquivo(Arquivo), avisos);
        }
    }
}
