/*
 * Reads and appends the company's third-party payments, stored in PagtosTerceiros.xml.
 */
using System.Collections.Generic;
using ELDETEC.Helpers;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Biz
{
    /// <summary>
    /// Os pagamentos a terceiros da empresa (PagtosTerceiros.xml).
    /// </summary>
    public class PagtoTerceiroBiz
    {
        private const string Arquivo = "PagtosTerceiros.xml";

        private readonly AbreEmpresaResult empresa;

        public PagtoTerceiroBiz(AbreEmpresaResult empresa)
        {
            this.empresa = empresa;
        }

        public List<PagtoTerceiro> Busca()
        {
            return ArquivoXmlHelper.LeLista<PagtoTerceiro>(empresa.GetArquivo(Arquivo));
        }

        /// <summary>
        /// Reads the full list, adds the payment and rewrites the file. No check is made for an
        /// existing equal payment.
        /// </summary>
        public void Grava(PagtoTerceiro pagto)
        {
            List<PagtoTerceiro> pagtos = Busca();
            pagtos.Add(pagto);
            ArquivoXmlHelper.Grava(empresa.GetArquivo(Arquivo), pagtos);
        }
    }
}
