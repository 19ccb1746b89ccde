/*
 * Pairs a layout model name with its modeler kind; both are set only by the constructor.
 */
namespace ELDETEC.Radar.Relatorio.Leiaute
{
    public class LeiauteSelecionado
    {
        public LeiauteSelecionado(string modelo, TipoModelador tipoModelador)
        {
            Modelo = modelo;
            TipoModelador = tipoModelador;
        }

        public string Modelo { get; private set; }

        public TipoModelador TipoModelador { get; private set; }
    }
}
