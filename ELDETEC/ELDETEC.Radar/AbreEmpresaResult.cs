using System.Collections.Generic;
using System.IO;
using ELDETEC.Helpers;

namespace ELDETEC.Radar
{
    /// <summary>
    /// Uma empresa aberta: a pasta Empresas/&lt;Empresa&gt;/ da instalação, com um arquivo XML por tipo de registro.
    /// </summary>
    public class AbreEmpresaResult
    {
        public AbreEmpresaResult(string empresa, ushort idUsuario, bool exclusivo)
        {
            Empresa = empresa;
        }

        public string Empresa { get; private set; }

        public bool BuscarFiliaisAtivas { get; private set; }

        public void SetBuscarFiliaisAtivas()
        {
            BuscarFiliaisAtivas = true;
        }

        public string Diretorio
        {
            get { return RadarInstalacao.GetDiretorioEmpresa(Empresa); }
        }

        /// <summary>
        /// O caminho do arquivo de dados da empresa com o nome dado.
        /// </summary>
        public string GetArquivo(string nome)
        {
            return Path.Combine(Diretorio, nome);
        }

        public bool PossuiModulo(Modulo modulo)
        {
            return ArquivoXmlHelper.LeLista<Modulo>(GetArquivo("Modulos.xml")).Contains(modulo);
        }
    }
}
