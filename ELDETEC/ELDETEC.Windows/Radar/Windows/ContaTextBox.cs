using System.Windows.Forms;

namespace ELDETEC.Radar.Windows
{
    /// <summary>
    /// O código de uma conta; em branco é 0.
    /// </summary>
    public class ContaTextBox : TextBox
    {
        public ContaTextBox()
        {
            Filtro = new FiltroConta();
        }

        public FiltroConta Filtro { get; private set; }

        public uint IdConta
        {
            get { return Conversao.ParaUint(Text); }
            set { Text = value == 0 ? "" : value.ToString(); }
        }
    }
}
