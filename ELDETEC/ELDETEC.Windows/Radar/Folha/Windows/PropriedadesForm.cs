/*
 * A dialog for the terceiro registry settings of the company that is open when the dialog is
 * created. The fields are filled from TerceiroBiz at construction and written back only when OK is
 * clicked. Cancel closes through its own DialogResult without saving. The TerceiroBiz is made once
 * from RadarInstance.EmpresaAtual, so opening another company later does not redirect a form that
 * is already open.
 */
using System.Drawing;
using System.Windows.Forms;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Windows
{
    /// <summary>
    /// As propriedades do cadastro de terceiros da empresa aberta: a máscara da classificação e se o código é
    /// digitado. OK grava e fecha com DialogResult.OK.
    /// </summary>
    public class PropriedadesForm : Form
    {
        internal readonly TextBox mascaraTextBox = new TextBox { Location = new Point(170, 12), Width = 150 };
        internal readonly CheckBox utilizaCodigoProprioCheckBox = new CheckBox { Text = "Utiliza código próprio", Location = new Point(12, 44), AutoSize = true };
        internal readonly Button okButton = new Button { Text = "OK", Location = new Point(164, 80) };
        private readonly Button cancelarButton = new Button { Text = "Cancelar", Location = new Point(245, 80), DialogResult = DialogResult.Cancel };
        private readonly TerceiroBiz terceiroBiz = new TerceiroBiz(RadarInstance.EmpresaAtual);

        public PropriedadesForm()
        {
            Text = "Propriedades";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(335, 116);
            Controls.Add(new Label { Text = "Máscara da classificação:", Location = new Point(12, 15), AutoSize = true });
            Controls.AddRange(new Control[] { mascaraTextBox, utilizaCodigoProprioCheckBox, okButton, cancelarButton });
            // Enter clicks OK, so pressing Enter also saves; Escape acts as Cancel.
            AcceptButton = okButton;
            CancelButton = cancelarButton;

            FormasAcessoTerceiro formasAcesso = terceiroBiz.LeFormasAcesso();
            mascaraTextBox.Text = formasAcesso.MascaraClassificacao;
            utilizaCodigoProprioCheckBox.Checked = formasAcesso.UtilizaCodigoProprio;
            okButton.Click += delegate
            {
                // The mask is taken trimmed; for example, " 9.99.999 " is stored as "9.99.999".
                terceiroBiz.GravaFormasAcesso(new FormasAcessoTerceiro { MascaraClassificacao = Mascara, UtilizaCodigoProprio = utilizaCodigoProprioCheckBox.Checked });
                // This is set only after the save returns, so a save that throws leaves the dialog
                // open.
                DialogResult = DialogResult.OK;
            };
        }

        public string Mascara
        {
            get { return mascaraTextBox.Text.Trim(); }
        }
    }
}
