// Stand-in server (stubs/): command line. See the README's section on stubs/ServidorWebService.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace ServidorWebService
{
    static class Program
    {
        const string Uso = "uso: mono ServidorWebService.exe [--porta N] [--https CERTIFICADO.pfx SENHA] [--exige-certificado-cliente]\n" +
            "       [--log DIR] [--ambiente 1|2] [--usuario-portal NOME:SENHA]...";

        static int Main(string[] args)
        {
            int porta = 0, ambiente = 2;
            X509Certificate2 certificado = null;
            bool exigeCliente = false;
            string log = null;
            var usuarios = new System.Collections.Generic.Dictionary<string, string>();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--porta": porta = int.Parse(args[++i]); break;
                        case "--https": certificado = new X509Certificate2(args[++i], args[++i]); break;
                        case "--exige-certificado-cliente": exigeCliente = true; break;
                        case "--log": log = args[++i]; break;
                        case "--ambiente": ambiente = int.Parse(args[++i]); break;
                        case "--usuario-portal": var u = args[++i].Split(new[] { ':' }, 2); usuarios[u[0]] = u[1]; break;
                        default: throw new ArgumentException(args[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message + "\n" + Uso);
                return 2;
            }

            var servidor = new Servidor(porta, certificado, exigeCliente, log) { Ambiente = ambiente };
            foreach (var u in usuarios)
                servidor.UsuariosPortal[u.Key] = u.Value;
            servidor.Iniciar();
            Console.WriteLine("ServidorWebService ouvindo em " + servidor.Endereco);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
