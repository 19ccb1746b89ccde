using System.Windows.Forms;

namespace ELDETEC.Radar.Folha.Windows
{
    /// <summary>
    /// A página de complementos do terceiro de plano de saúde; nenhum valor é lido ou gravado por ela.
    /// </summary>
    public class PlanoSaudeControl : UserControl
    {
    }
}
