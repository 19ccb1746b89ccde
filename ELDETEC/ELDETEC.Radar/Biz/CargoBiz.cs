/*
 * Reads a job position by id from Cargo.xml, or null.
 */
using System.Linq;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Biz
{
    public class CargoBiz : BaseBiz
    {
        public Cargo Le(uint id)
        {
            return LeLista<Cargo>().FirstOrDefault(c => c.Id == id);
        }
    }
}
