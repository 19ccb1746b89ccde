/*
 * Keeps a company's third-party register and the separate third-party access settings. The
 * register list loads lazily on first use and is then reused. Grava and Exclui change that cached
 * list in memory and then write the whole list back to Terceiros.xml. Access settings are read and
 * written straight to their own file each time, with no cache.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELDETEC.Helpers;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Biz
{
    /// <summary>
    /// O cadastro de terceiros da empresa (Terceiros.xml) e suas formas de acesso (FormasAcessoTerceiro.xml).
    /// Lê o arquivo uma vez e devolve sempre as mesmas instâncias enquanto existir.
    /// </summary>
    public class TerceiroBiz
    {
        private const string Arquivo = "Terceiros.xml";
        private const string ArquivoFormasAcesso = "FormasAcessoTerceiro.xml";

        private readonly AbreEmpresaResult empresa;
        /// <summary>
        /// Null until first read through Terceiros; reads, saves and deletes all work on this one
        /// list.
        /// </summary>
        private List<TerceiroBase> terceiros;

        public TerceiroBiz(AbreEmpresaResult empresa)
        {
            this.empresa = empresa;
        }

        public bool TemEmpresaAberta
        {
            // False when there is no company or its directory no longer exists on disk.
            get { return empresa != null && Directory.Exists(empresa.Diretorio); }
        }

        private List<TerceiroBase> Terceiros
        {
            get { return terceiros ?? (terceiros = ArquivoXmlHelper.LeLista<TerceiroBase>(empresa.GetArquivo(Arquivo))); }
        }

        public TerceiroBase Le(ushort id)
        {
            return Terceiros.FirstOrDefault(t => t.Id == id);
        }

        public TerceiroBase Existe(ushort id)
        {
            // Id 0 is treated as "none", so it returns null without searching.
            return id == 0 ? null : Le(id);
        }

        public TerceiroBase Existe(string classificacao)
        {
            // Exact, case-sensitive match; the first register with that classification wins.
            return Terceiros.FirstOrDefault(t => t.Classificacao == classificacao);
        }

        /// <summary>
        /// Todos os registros, pela classificação.
        /// </summary>
        public IList Busca(object filtro)
        {
            // Ordinal order compares character codes, so "10" sorts before "2" and "B" before "a".
            return Terceiros.OrderBy(t => t.Classificacao, System.StringComparer.Ordinal).ToList();
        }

        public void Grava(ref TerceiroBase terceiro)
        {
            // The Id is copied because a lambda cannot use a ref parameter directly.
            ushort id = terceiro.Id;
            // An existing Id is replaced in place; a new Id is appended at the end.
            int i = Terceiros.FindIndex(t => t.Id == id);
            if (i >= 0)
                Terceiros[i] = terceiro;
            else
                Terceiros.Add(terceiro);
            ArquivoXmlHelper.Grava(empresa.GetArquivo(Arquivo), Terceiros);
        }

        public void Exclui(ushort id)
        {
            // Removes every entry with that Id. The file is rewritten even when nothing matched.
            Terceiros.RemoveAll(t => t.Id == id);
            ArquivoXmlHelper.Grava(empresa.GetArquivo(Arquivo), Terceiros);
        }

        public FormasAcessoTerceiro LeFormasAcesso()
        {
            // A missing or empty settings file yields a new default object instead of null.
            return ArquivoXmlHelper.Le<FormasAcessoTerceiro>(empresa.GetArquivo(ArquivoFormasAcesso)) ?? new FormasAcessoTerceiro();
        }

        public void GravaFormasAcesso(FormasAcessoTerceiro formasAcesso)
        {
            ArquivoXmlHelper.Grava(empresa.GetArquivo(ArquivoFormasAcesso), formasAcesso);
        }
    }
}
