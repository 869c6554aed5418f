/*
 * Converts integers that hold a time (HHmmss) or a date (yyyyMMdd) to DateTime and back, choosing
 * the layout from the binding parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.WPF.Core.Converters
{
    /// <summary>
    /// int整型日期转换成时间类型
    /// </summary>
    public class IntToDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return value;
            }

            // Only the exact parameter "HH:mm:ss" selects the time layout; any other non-null
            // parameter selects the eight-digit date layout.
            var formatter = parameter.ToString() == "HH:mm:ss" ? "HHmmss" : "yyyyMMdd";

            var d = new DateTime();
            // The value is left-padded to the layout length, so 90125 with the time layout becomes
            // "090125"; text that does not parse returns the value unchanged.
            if (DateTime.TryParseExact(value.ToString().PadLeft(formatter.Length, '0'), formatter, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
            {
                return d;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any missing input, or a value that is not a DateTime, writes back 0.
            if (value == null || parameter == null)
            {
                return 0;
            }

            var formatter = parameter.ToString() == "HH:mm:ss" ? "HHmmss" : "yyyyMMdd";

            var d = value is DateTime ? (DateTime)value : new DateTime();

            int result = 0;
            if (value is DateTime && Int32.TryParse(d.ToString(formatter), out result))
            {
                return result;
            }

            return 0;
        }
    }
}
