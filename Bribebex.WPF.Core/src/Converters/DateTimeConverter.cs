/*
 * Parses a bound value's text into a DateTime, using the binding parameter as the exact format,
 * and formats a DateTime back to text with the same parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.WPF.Core.Converters
{
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Without a value or a format there is nothing to parse, so the value passes through
            // unchanged; a failed parse also returns the value as it is.
            if (value == null || parameter == null)
            {
                return value;
            }

            try
            {
                var d = new DateTime();
                if (DateTime.TryParseExact(value.ToString(), parameter.ToString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
                {
                    return d;
                }
            }
            catch (Exception)
            {
                return value;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var d = value is DateTime ? (DateTime)value : new DateTime();
            if (value is DateTime)
            {
                return d.ToString(parameter.ToString());
            }

            return string.Empty;
        }
    }
}
