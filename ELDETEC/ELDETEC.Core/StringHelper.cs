using System;

namespace ELDETEC
{
    public static class StringHelper
    {
        /// <summary>
        /// hh:mm, com as horas podendo passar de 24 e "-" à frente quando negativo (-01:30).
        /// </summary>
        public static string FormatTimeSpanToString(TimeSpan tempo)
        {
            var sinal = tempo < TimeSpan.Zero ? "-" : "";
            var total = tempo.Duration();
            return string.Format("{0}{1:00}:{2:00}", sinal, (int)total.TotalHours, total.Minutes);
        }
    }
}
