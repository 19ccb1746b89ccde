using System.Collections;
using System.Windows.Forms;

namespace ELDETEC.Windows.Forms
{
    /// <summary>
    /// Grade somente leitura: Reload() refaz as linhas com os itens de DataSource, cada coluna mostrando a
    /// propriedade do seu DataPropertyName (os itens podem ser de tipos diferentes).
    /// </summary>
    public class WKGrid : DataGridView
    {
        public WKGrid()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            ReadOnly = true;
            RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        public new object DataSource { get; set; }

        public void Reload()
        {
            Rows.Clear();
            var itens = DataSource as IEnumerable;
            if (itens == null)
                return;
            foreach (object item in itens)
            {
                var valores = new object[Columns.Count];
                for (int i = 0; i < Columns.Count; i++)
                {
                    var propriedade = item == null ? null : item.GetType().GetProperty(Columns[i].DataPropertyName);
                    valores[i] = propriedade == null ? null : propriedade.GetValue(item, null);
                }
                Rows[Rows.Add(valores)].Tag = item;
            }
        }
    }
}
