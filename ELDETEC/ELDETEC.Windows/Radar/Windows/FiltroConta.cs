using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Windows
{
    /// <summary>
    /// As características das contas que a ContaTextBox aceita.
    /// </summary>
    public class FiltroConta
    {
        public TipoCaracteristicaConta CaracteristicaConta { get; set; }
    }
}
