using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Data
{
    /// <summary>
    /// Os cargos da empresa (CargoBiz: Cargo.xml).
    /// </summary>
    public class CargoDataService
    {
        public static readonly CargoDataService Instance = new CargoDataService();

        /// <summary>
        /// Null quando o cargo não existe.
        /// </summary>
        public Cargo Le(AbreEmpresaResult empresa, ushort id)
        {
            return new CargoBiz { Empresa = empresa }.Le(id);
        }
    }
}
