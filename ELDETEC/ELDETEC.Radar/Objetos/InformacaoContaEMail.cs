namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// A conta de e-mail da instalação, de que partem os documentos e avisos (InformacaoContaEMail.xml).
    /// </summary>
    public class InformacaoContaEMail
    {
        public InformacaoContaEMail()
        {
            ConfiguracaoSMTP = new ConfiguracaoSMTP();
        }

        public string EmailAddress { get; set; }

        /// <summary>
        /// Pede confirmação de leitura.
        /// </summary>
        public bool RequestConfirmation { get; set; }

        public ConfiguracaoSMTP ConfiguracaoSMTP { get; set; }
    }
}
