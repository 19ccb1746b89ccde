using System;
using System.Linq;
using System.Windows.Forms;

namespace ELDETEC.Windows.Forms
{
    /// <summary>
    /// Lista os valores de um enum pela descrição; sempre tem um valor escolhido (o primeiro, Nenhum, por padrão).
    /// Filtro: descrições que não são mostradas.
    /// </summary>
    public class EnumComboBox : ComboBox
    {
        private Type enumType;
        private string[] filtro;

        public EnumComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public Type EnumType
        {
            get { return enumType; }
            set { enumType = value; Recarrega(); }
        }

        public string[] Filtro
        {
            get { return filtro; }
            set { filtro = value; Recarrega(); }
        }

        public object SelectedEnumValue
        {
            get
            {
                var item = SelectedItem as Item;
                if (item != null)
                    return item.Valor;
                return enumType == null ? null : Enum.GetValues(enumType).GetValue(0);
            }
            set
            {
                int i = Items.Cast<Item>().ToList().FindIndex(x => x.Valor.Equals(value));
                SelectedIndex = i >= 0 ? i : (Items.Count > 0 ? 0 : -1);
            }
        }

        /// <summary>
        /// A escolha pelo teclado, com a lista fechada, também confirma a seleção (o ComboBox do Mono não
        /// levanta SelectionChangeCommitted nesse caso).
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            int anterior = SelectedIndex;
            base.OnKeyDown(e);
            if (!DroppedDown && SelectedIndex != anterior)
                OnSelectionChangeCommitted(EventArgs.Empty);
        }

        private void Recarrega()
        {
            object atual = SelectedItem is Item ? ((Item)SelectedItem).Valor : null;
            Items.Clear();
            if (enumType == null)
                return;
            foreach (Enum valor in Enum.GetValues(enumType))
            {
                string texto = valor.GetDescricao();
                if (filtro == null || !filtro.Contains(texto))
                    Items.Add(new Item { Valor = valor, Texto = texto });
            }
            SelectedEnumValue = atual;
        }

        private class Item
        {
            public object Valor;
            public string Texto;

            public override string ToString()
            {
                return Texto;
            }
        }
    }
}
