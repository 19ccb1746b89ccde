using System;
using System.Collections.Generic;
using System.IO;
using ELDETEC.Helpers;

namespace ELDETEC.Radar.Biz
{
    /// <summary>
    /// Base das regras de negócio de uma empresa: cada tipo de registro T é a lista gravada em
    /// Empresas/&lt;empresa&gt;/&lt;T&gt;.xml.
    /// </summary>
    public abstract class BaseBiz : IDisposable
    {
        protected BaseBiz()
        {
        }

        protected BaseBiz(AbreEmpresaResult empresa)
        {
            Empresa = empresa;
        }

        public AbreEmpresaResult Empresa { get; set; }

        protected List<T> LeLista<T>()
        {
            return ArquivoXmlHelper.LeLista<T>(Empresa.GetArquivo(typeof(T).Name + ".xml"));
        }

        protected void GravaLista<T>(List<T> lista)
        {
            ArquivoXmlHelper.Grava(Empresa.GetArquivo(typeof(T).Name + ".xml"), lista);
        }

        /// <summary>
        /// Tabela da instalação (fora das empresas): &lt;instalação&gt;/&lt;T&gt;.xml.
        /// </summary>
        protected static List<T> LeTabelaInstalacao<T>()
        {
            return ArquivoXmlHelper.LeLista<T>(Path.Combine(RadarInstalacao.GetDiretorioInstalacao(), typeof(T).Name + ".xml"));
        }

        public virtual void Dispose()
        {
        }
    }
}
