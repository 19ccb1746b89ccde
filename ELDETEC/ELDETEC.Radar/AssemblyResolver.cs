/*
 * Hooks AppDomain.AssemblyResolve so that a failed load of an ELDETEC.* assembly is retried from
 * the Modulo.Empresa directory as <name>.dll. Any other name, a null directory, a missing file or
 * any exception yields null, so the runtime reports the failure as usual.
 */
using System;
using System.IO;
using System.Reflection;

namespace ELDETEC.Radar
{
    /// <summary>
    /// Carrega os assemblies ELDETEC.* do diretório da instalação quando não são achados de outro modo.
    /// </summary>
    public static class AssemblyResolver
    {
        private static bool iniciado;

        public static void Init()
        {
            // Repeated Init calls add the handler only once.
            if (iniciado)
                return;
            iniciado = true;
            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        }

        private static Assembly Resolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var nome = new AssemblyName(args.Name).Name;
                var diretorio = RadarInstalacao.GetDiretorioModulo(Modulo.Empresa);
                if (!nome.StartsWith("ELDETEC.") || diretorio == null)
                    return null;
                var arquivo = Path.Combine(diretorio, nome + ".dll");
                return File.Exists(arquivo) ? Assembly.LoadFrom(arquivo) : null;
            }
            catch (Exception)
            {
                // Errors are swallowed so the resolve event never throws inside the runtime's load
                // path.
                return null;
            }
        }
    }
}
