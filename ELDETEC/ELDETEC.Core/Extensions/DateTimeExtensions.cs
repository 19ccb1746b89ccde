using System;

namespace ELDETEC.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime SubtractDays(this DateTime data, int dias)
        {
            return data.AddDays(-dias);
        }

        /// <summary>
        /// True quando a data está entre início e fim, inclusive os dois.
        /// </summary>
        public static bool EstaEntre(this DateTime data, DateTime inicio, DateTime fim)
        {
            return data >= inicio && data <= fim;
        }
    }
}
