using System.IO;
using System.Linq;

namespace ELDETEC.Radar
{
    public static class RadarInterop
    {
        /// <summary>
        /// As empresas (pastas) instaladas com o módulo, em ordem de nome; vazio sem instalação.
        /// </summary>
        public static string[] GetEmpresasInstaladas(Modulo modulo)
        {
            var diretorio = RadarInstalacao.GetDiretorioEmpresas();
            if (diretorio == null || !Directory.Exists(diretorio))
                return new string[0];

            return Directory.GetDirectories(diretorio)
                .Select(Path.GetFileName)
                .Where(nome => new AbreEmpresaResult(nome, ushort.MaxValue, false).PossuiModulo(modulo))
                .OrderBy(nome => nome)
                .ToArray();
        }
    }
}
