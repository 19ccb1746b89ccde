using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Windows.Forms;

namespace ELDETEC.Radar.Folha.Windows
{
    /// <summary>
    /// As características de terceiro que o cadastro oferece (a cooperativa de serviço médico não é uma delas).
    /// </summary>
    public class TipoTerceiroComboBox : EnumComboBox
    {
        public TipoTerceiroComboBox()
        {
            EnumType = typeof(TipoTerceiro);
            Filtro = new[] { TipoTerceiro.CooperativaServicoMedico.GetDescricao() };
        }

        public TipoTerceiro TipoTerceiroSelecionado
        {
            get { return (TipoTerceiro)SelectedEnumValue; }
            set { SelectedEnumValue = value; }
        }
    }
}
