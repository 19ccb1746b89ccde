/*
 * Small shared helpers for truncating times, reading boolean app settings and formatting TimeSpan
 * values.
 */
using System;
using System.Configuration;
using System.Web;

namespace RadarWebNetMVC.Helpers
{
	public static class WebHelper
	{
		public static DateTime GetHoraSemSegundos(DateTime data)
		{
			// Seconds and milliseconds are dropped and Kind is kept, so 14:37:52.900 becomes
			// 14:37:00.000.
			return new DateTime(data.Year, data.Month, data.Day, data.Hour, data.Minute, 0, data.Kind);
		}

		public static bool GetBoolAppSetting(string name)
		{
			return GetBoolAppSetting(name, false);
		}

		public static bool GetBoolAppSetting(string name, bool defaultValue)
		{
			bool result;
			var value = ConfigurationManager.AppSettings[name];
			// A missing, empty or non-boolean value such as "yes" returns the default; "True" or
			// "false" parse regardless of case.
			if (string.IsNullOrEmpty(value) || !bool.TryParse(value, out result))
				return defaultValue;
			return result;
		}
	}

    public static class TimeSpanExtensions
    {
        public static string TimeSpanToString(this TimeSpan time, string format)
        {
            return time.ToString(format);
        }

    }
}
