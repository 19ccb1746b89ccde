/*
 * Holds the start and end dates of a time-record query as unparsed strings.
 */
namespace RadarWebNetMVC.Areas.PortalEmpregado.Models
{
    public class ConsultaPontoModel
    {
        public string DataInicial { get; set; }

        public string DataFinal { get; set; }
    }
}
