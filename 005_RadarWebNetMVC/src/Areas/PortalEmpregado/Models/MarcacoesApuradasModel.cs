/*
 * Carries computed daily time-clock rows for display, together with a flag for whether an hours
 * balance applies; each row keeps its day total and balance as TimeSpan.
 */
using System;
using System.Collections.Generic;
using ELDETEC;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Models
{
    public class MarcacoesApuradasModel
    {
        public Boolean TemBanco { get; set; }
        public IEnumerable<MarcacaoApuradaModel> Marcacoes { get; set; }
    }

    public class MarcacaoApuradaModel
    {
        public String Data { get; set; }
        public String DiaDaSemana { get; set; }
        public String Marcacoes { get; set; }
        public TimeSpan TotalDia { get; set; }
        public TimeSpan Saldo { get; set; }

        /// <summary>
        /// Both string properties are recomputed on every read, so they always match the current
        /// TimeSpan values.
        /// </summary>
        public String TotalDiaString { get { return StringHelper.FormatTimeSpanToString(TotalDia); } }
        public String SaldoString { get { return StringHelper.FormatTimeSpanToString(Saldo); } }
    }
}
