using System;

namespace ELDETEC
{
    public static class DecimalHelper
    {
        /// <summary>
        /// Horas em decimal (1,5) como intervalo de tempo (01:30).
        /// </summary>
        public static TimeSpan ParaTimeSpan(this decimal horas)
        {
            return TimeSpan.FromMinutes((double)Math.Round(horas * 60));
        }
    }
}
