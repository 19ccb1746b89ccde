using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Windows
{
    /// <summary>
    /// A árvore dos terceiros: raiz "Terceiros" e cada registro abaixo do registro da sua classificação sem o
    /// último nível. Depois de AfterSelect levanta TerceiroAfterSelect com o registro do nó (nenhum na raiz).
    /// </summary>
    public class TerceiroTreeView : TreeView
    {
        public TerceiroBiz TerceiroBiz { get; set; }

        public event EventHandler<TerceiroTreeViewEventArgs> TerceiroAfterSelect;

        public void PopulateTree()
        {
            BeginUpdate();
            Nodes.Clear();
            TreeNode raiz = Nodes.Add("Terceiros");
            var nos = new Dictionary<string, TreeNode>();
            foreach (TerceiroBase terceiro in TerceiroBiz.Busca(null))
            {
                string classificacao = terceiro.Classificacao ?? "";
                int pos = classificacao.LastIndexOf('.');
                TreeNode pai;
                if (pos < 0 || !nos.TryGetValue(classificacao.Substring(0, pos), out pai))
                    pai = raiz;
                TreeNode no = pai.Nodes.Add(classificacao + " - " + terceiro.Nome);
                no.Tag = terceiro;
                nos[classificacao] = no;
            }
            ExpandAll();
            EndUpdate();
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            var terceiro = e.Node == null ? null : e.Node.Tag as TerceiroBase;
            if (TerceiroAfterSelect != null)
                TerceiroAfterSelect(this, new TerceiroTreeViewEventArgs(terceiro == null ? new TerceiroBase[0] : new[] { terceiro }));
        }
    }
}
