using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace ELDETEC.Radar
{
    /// <summary>
    /// A instalação: o diretório é o valor Path da chave do registro; cada empresa é uma pasta
    /// Empresas/&lt;nome&gt;/ com os módulos em que está instalada (Modulos.xml).
    /// </summary>
    public static class RadarInstalacao
    {
        public const string ChaveRegistro = @"SOFTWARE\ELDETEC Sistemas\Radar Empresarial";

        /// <summary>
        /// O diretório da instalação, ou null quando a chave não existe; nunca lança.
        /// </summary>
        public static string GetDiretorioInstalacao()
        {
            try
            {
                using (RegistryKey chave = Registry.LocalMachine.OpenSubKey(ChaveRegistro))
                {
                    var valor = chave == null ? null : chave.GetValue("Path");
                    return valor == null ? null : valor.ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetDiretorioModulo(Modulo modulo)
        {
            return GetDiretorioInstalacao();
        }

        public static string GetDiretorioEmpresas()
        {
            var diretorio = GetDiretorioInstalacao();
            return diretorio == null ? null : Path.Combine(diretorio, "Empresas");
        }

        public static string GetDiretorioEmpresa(string empresa)
        {
            var diretorio = GetDiretorioEmpresas();
            if (diretorio == null)
                throw new InvalidOperationException("O Radar não está instalado: a chave " + ChaveRegistro + " não tem o valor Path.");
            return Path.Combine(diretorio, empresa);
        }

        /// <summary>
        /// Alguma empresa instalada tem o módulo; nunca lança.
        /// </summary>
        public static bool ModuloEstaInstalado(Modulo modulo)
        {
            try
            {
                return RadarInterop.GetEmpresasInstaladas(modulo).Any();
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
