using System.Linq;
using ELDETEC.Helpers;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Data
{
    /// <summary>
    /// Os cargos da empresa: Cargos.xml.
    /// </summary>
    public class CargoDataService
    {
        public static readonly CargoDataService Instance = new CargoDataService();

        /// <summary>
        /// Null quando o cargo não existe.
        /// </summary>
        public Cargo Le(AbreEmpresaResult empresa, ushort id)
        {
            return ArquivoXmlHelper.LeLista<Cargo>(empresa.GetArquivo("Cargos.xml")).FirstOrDefault(x => x.Id == id);
        }
    }
}
