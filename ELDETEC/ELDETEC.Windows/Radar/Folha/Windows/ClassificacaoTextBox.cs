using System.Windows.Forms;

namespace ELDETEC.Radar.Folha.Windows
{
    /// <summary>
    /// A classificação de um terceiro, com a máscara da empresa (ex. "9.99.999").
    /// </summary>
    public class ClassificacaoTextBox : TextBox
    {
        public string Mascara { get; set; }
    }
}
