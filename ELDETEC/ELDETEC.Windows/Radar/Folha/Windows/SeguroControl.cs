using System.Windows.Forms;

namespace ELDETEC.Radar.Folha.Windows
{
    /// <summary>
    /// A página de valores do terceiro de seguro; nenhum valor é lido ou gravado por ela.
    /// </summary>
    public class SeguroControl : UserControl
    {
    }
}
