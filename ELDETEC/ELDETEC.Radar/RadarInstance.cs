/*
 * Holds the open company in one static slot for the whole process; AbreEmpresa replaces it and
 * returns that same object.
 */
namespace ELDETEC.Radar
{
    public static class RadarInstance
    {
        public static AbreEmpresaResult EmpresaAtual { get; set; }

        public static bool TemEmpresaAberta
        {
            get { return EmpresaAtual != null; }
        }

        public static AbreEmpresaResult AbreEmpresa(string empresa)
        {
            EmpresaAtual = new AbreEmpresaResult(empresa, ushort.MaxValue, false);
            return EmpresaAtual;
        }
    }
}
