/*
 * A text box whose Data property converts between its text and a date.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace ELDETEC.Windows.Forms
{
    /// <summary>
    /// Uma data dd/MM/aaaa; em branco (ou inválida) é DateTime.MinValue.
    /// </summary>
    public class DateTextBox : TextBox
    {
        private const string Formato = "dd/MM/yyyy";

        public DateTextBox()
        {
            MaxLength = 10;
        }

        public DateTime Data
        {
            get
            {
                DateTime data;
                // The trimmed text must match the format exactly, so a single-digit day without
                // its leading zero reads as MinValue.
                return DateTime.TryParseExact(Text.Trim(), Formato, CultureInfo.InvariantCulture, DateTimeStyles.None, out data) ? data : DateTime.MinValue;
            }
            // MinValue clears the box, which matches how a blank box reads back.
            set { Text = value == DateTime.MinValue ? "" : value.ToString(Formato, CultureInfo.InvariantCulture); }
        }
    }
}
