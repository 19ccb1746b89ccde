/*
 * Finds a branch's payroll settings by Id in the stored list, returning null when no branch
 * matches.
 */
using System.Linq;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Biz
{
    public class FilialFolhaBiz : BaseBiz
    {
        public FilialFolha Le(uint id)
        {
            return LeLista<FilialFolha>().FirstOrDefault(f => f.Id == id);
        }
    }
}
