/*
 * Reads a branch by id from Filial.xml, or null when absent.
 */
using System.Linq;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Biz
{
    public class FilialBiz : BaseBiz
    {
        public Filial Le(uint id)
        {
            return LeLista<Filial>().FirstOrDefault(f => f.Id == id);
        }
    }
}
