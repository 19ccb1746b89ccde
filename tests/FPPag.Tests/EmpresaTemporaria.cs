/*
 * Sets up a company for each test. It gives it a fresh temporary install root, writes that root as
 * Path under the installation registry key, opens company TESTE and saves the given third parties
 * through TerceiroBiz. MONO_REGISTRY_PATH always points to the same fixed temp folder, so every
 * call overwrites the same key.
 */
using System;
using System.IO;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Folha.Objetos;
using Microsoft.Win32;

namespace FPPag.Tests
{
    /// <summary>
    /// Uma instalação numa pasta temporária (chave do registro de Mono também temporária) com a empresa TESTE aberta.
    /// </summary>
    static class EmpresaTemporaria
    {
        public static AbreEmpresaResult Abre(params TerceiroBase[] terceiros)
        {
            string raiz = Path.Combine(Path.GetTempPath(), "fppag-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "fppag-registro"));
            using (var chave = Registry.LocalMachine.CreateSubKey(RadarInstalacao.ChaveRegistro))
                chave.SetValue("Path", raiz);

            var empresa = RadarInstance.AbreEmpresa("TESTE");
            var biz = new TerceiroBiz(empresa);
            foreach (var terceiro in terceiros)
            {
                // Grava takes its argument by ref, and a foreach variable cannot be passed by ref,
                // so it is copied into a local first.
                var t = terceiro;
                biz.Grava(ref t);
            }
            return empresa;
        }
    }
}
