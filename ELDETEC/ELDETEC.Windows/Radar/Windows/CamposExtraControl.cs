using System.Windows.Forms;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Windows
{
    /// <summary>
    /// Os campos extras do processo do registro; mostra o processo (nenhum campo extra é lido ou gravado).
    /// </summary>
    public class CamposExtraControl : UserControl
    {
        private readonly Label processoLabel = new Label { AutoSize = true, Left = 8, Top = 8 };
        private ProcessoIEx processo;

        public CamposExtraControl()
        {
            Controls.Add(processoLabel);
            Processo = ProcessoIEx.EFPGrupoTerceiro;
        }

        public ProcessoIEx Processo
        {
            get { return processo; }
            set
            {
                processo = value;
                processoLabel.Text = "Processo: " + value + " (sem campos extras)";
            }
        }
    }
}
