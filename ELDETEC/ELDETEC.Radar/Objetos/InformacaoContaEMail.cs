namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// A conta de e-mail da instalação, usada para enviar documentos e avisos.
    /// </summary>
    public class InformacaoContaEMail
    {
        public InformacaoContaEMail()
        {
            ConfiguracaoSMTP = new ConfiguracaoSMTP();
        }

        public string EmailAddress { get; set; }

        public ConfiguracaoSMTP ConfiguracaoSMTP { get; set; }
    }
}
