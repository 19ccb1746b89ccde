using System.Linq;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Biz
{
    /// <summary>
    /// Municípios e estados: tabelas da instalação (Municipio.xml, Estado.xml).
    /// </summary>
    public class MunicipioBiz : BaseBiz
    {
        /// <summary>
        /// O município, ou um município vazio quando o Id não existe.
        /// </summary>
        public Municipio Le(uint id)
        {
            return LeTabelaInstalacao<Municipio>().FirstOrDefault(m => m.Id == id) ?? new Municipio();
        }

        public Estado LeEstado(string uf)
        {
            return LeTabelaInstalacao<Estado>().FirstOrDefault(e => e.UF == uf);
        }
    }
}
