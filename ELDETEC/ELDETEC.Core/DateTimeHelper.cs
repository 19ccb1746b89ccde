using System;

namespace ELDETEC
{
    public static class DateTimeHelper
    {
        private static DateTime? hoje;

        /// <summary>
        /// A data de hoje, sem hora; pode ser fixada (null volta ao relógio).
        /// </summary>
        public static DateTime Today
        {
            get { return hoje ?? DateTime.Today; }
            set { hoje = value.Date; }
        }

        public static void UsaRelogio()
        {
            hoje = null;
        }
    }
}
