using System;

namespace ELDETEC
{
    public static class DateTimeHelper
    {
        private static DateTime? hoje;

        /// <summary>
        /// A data de hoje, sem hora; pode ser fixada.
        /// </summary>
        public static DateTime Today
        {
            get { return hoje ?? DateTime.Today; }
            set { hoje = value.Date; }
        }
    }
}
