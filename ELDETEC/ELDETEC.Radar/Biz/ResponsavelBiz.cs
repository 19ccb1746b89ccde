/*
 * Returns the responsáveis read by the inherited LeLista, copied into an array.
 */
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Biz
{
    public class ResponsavelBiz : BaseBiz
    {
        public Responsavel[] Busca()
        {
            return LeLista<Responsavel>().ToArray();
        }
    }
}
