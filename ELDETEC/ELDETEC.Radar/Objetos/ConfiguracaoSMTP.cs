namespace ELDETEC.Radar.Objetos
{
    public class ConfiguracaoSMTP
    {
        public string Host { get; set; }

        public int Port { get; set; }
    }
}
