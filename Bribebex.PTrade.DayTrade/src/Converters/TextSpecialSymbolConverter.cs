/*
 * Blanks out NaN numbers. Null, empty text and anything that parses to NaN become an empty string.
 * Every other value is returned unchanged, including text that Double.Parse rejects, because the
 * exception is caught and the original value is returned.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.PTrade.DayTrade.Converters
{
    class TextSpecialSymbolConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {

                if (value == null) return "";
                // Parsing uses the current culture, so whether "1,5" parses depends on the
                // thread's number format.
                if (value.ToString() == "" || Double.IsNaN(Double.Parse(value.ToString()))) return "";
                return value;
            }
            catch
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
