/*
 * Links a branch's setting to a union id with a blocked flag.
 */
namespace ELDETEC.Radar.Ponto.Objetos
{
    public class SindicatoWebFilial
    {
        public uint IdSindicato { get; set; }

        public bool Bloqueado { get; set; }
    }
}
