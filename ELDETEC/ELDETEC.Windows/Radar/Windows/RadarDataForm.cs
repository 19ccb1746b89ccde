using System.Windows.Forms;

namespace ELDETEC.Radar.Windows
{
    /// <summary>
    /// Base dos formulários de cadastro do Radar: traz o controle dos campos extras do processo do registro.
    /// </summary>
    public class RadarDataForm : Form
    {
        public RadarDataForm()
        {
            CamposExtra = new CamposExtraControl();
        }

        public CamposExtraControl CamposExtra { get; private set; }
    }
}
