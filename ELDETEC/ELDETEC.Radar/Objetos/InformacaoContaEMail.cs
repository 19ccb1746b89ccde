namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// A conta de e-mail da instalação, de que partem as mensagens (InformacaoContaEMail.xml).
    /// </summary>
    public class InformacaoContaEMail
    {
        public string EmailAddress { get; set; }

        /// <summary>
        /// Pede confirmação de leitura.
        /// </summary>
        public bool RequestConfirmation { get; set; }

        public ConfiguracaoSMTP ConfiguracaoSMTP { get; set; }
    }
}
