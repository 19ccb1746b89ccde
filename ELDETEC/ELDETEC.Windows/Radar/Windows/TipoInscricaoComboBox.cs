/*
 * An EnumComboBox set to TipoInscricao, with a property that casts SelectedEnumValue to and from
 * that enum.
 */
using ELDETEC.Radar.Objetos;
using ELDETEC.Windows.Forms;

namespace ELDETEC.Radar.Windows
{
    public class TipoInscricaoComboBox : EnumComboBox
    {
        public TipoInscricaoComboBox()
        {
            EnumType = typeof(TipoInscricao);
        }

        public TipoInscricao TipoInscricaoSelecionada
        {
            get { return (TipoInscricao)SelectedEnumValue; }
            set { SelectedEnumValue = value; }
        }
    }
}
