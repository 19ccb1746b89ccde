/*
 * Entry point that creates the expiry-notice service and sends the notices in one run.
 */
namespace FPService
{
    using ELDETEC.Radar;

    internal static class Program
    {
        private static void Main(string[] args)
        {
            var servico = new AvisosVencimentosService();
            servico.DispararAvisos();
        }
    }
}
