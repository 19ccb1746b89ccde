using System.Windows.Forms;

namespace ELDETEC.Radar.Folha.Windows
{
    /// <summary>
    /// A página de valores do terceiro de alimentação; nenhum valor é lido ou gravado por ela.
    /// </summary>
    public class AlimentacaoControl : UserControl
    {
    }
}
