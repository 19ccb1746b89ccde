/*
 * Reads a branch's time-clock settings by id from FilialPonto.xml, returning null when absent.
 */
using System.Linq;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Ponto.Objetos;

namespace ELDETEC.Radar.Ponto.Biz
{
    public class FilialPontoBiz : BaseBiz
    {
        public FilialPonto Le(uint id)
        {
            return LeLista<FilialPonto>().FirstOrDefault(f => f.Id == id);
        }
    }
}
