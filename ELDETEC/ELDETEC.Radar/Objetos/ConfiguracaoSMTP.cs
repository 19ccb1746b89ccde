namespace ELDETEC.Radar.Objetos
{
    /// <summary>
    /// Servidor SMTP da conta de e-mail; sem Host ou com Port 0 nada é enviado.
    /// </summary>
    public class ConfiguracaoSMTP
    {
        public string Host { get; set; }

        public int Port { get; set; }
    }
}
