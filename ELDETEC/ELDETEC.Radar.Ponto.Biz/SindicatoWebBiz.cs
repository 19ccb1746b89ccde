/*
 * Reads a union agreement by id from SindicatoWeb.xml, returning null when absent.
 */
using System.Linq;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Ponto.Objetos;

namespace ELDETEC.Radar.Ponto.Biz
{
    public class SindicatoWebBiz : BaseBiz
    {
        public SindicatoWeb Le(uint id)
        {
            return LeLista<SindicatoWeb>().FirstOrDefault(s => s.Id == id);
        }
    }
}
