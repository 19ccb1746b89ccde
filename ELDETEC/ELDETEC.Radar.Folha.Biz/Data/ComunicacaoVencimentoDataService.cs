/*
 * Reads the expiry-communication contacts stored in the company's ComunicacaoVencimento.xml;
 * nothing here writes them.
 */
using System.Collections.Generic;
using ELDETEC.Helpers;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Data
{
    /// <summary>
    /// Os contatos da comunicação de vencimentos da empresa: ComunicacaoVencimento.xml.
    /// </summary>
    public class ComunicacaoVencimentoDataService
    {
        /// <summary>
        /// Holds no state; the company is passed on each call.
        /// </summary>
        public static readonly ComunicacaoVencimentoDataService Instance = new ComunicacaoVencimentoDataService();

        public IEnumerable<ComunicacaoVencimento> Busca(AbreEmpresaResult empresa)
        {
            return ArquivoXmlHelper.LeLista<ComunicacaoVencimento>(empresa.GetArquivo("ComunicacaoVencimento.xml"));
        }
    }
}
