/*
 * Reads a department by id from Departamento.xml, returning null when absent.
 */
using System.Linq;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Biz
{
    public class DepartamentoBiz : BaseBiz
    {
        public Departamento Le(uint id)
        {
            return LeLista<Departamento>().FirstOrDefault(d => d.Id == id);
        }
    }
}
