/*
 * Formats values[0] using a format string taken from values[1]. If formatting throws, the raw
 * value is returned.
 */
using System;
using System.Windows.Data;


namespace Bribebex.PTrade.Stock.Advance.Converters
{
    public class PrecisionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Builds a composite format string. For example, values[1] = "F2" gives "{0:F2}",
                // so 3.14159 becomes "3.14". Formatting uses the current thread culture, not the
                // culture argument.
                return string.Format(string.Format("{{0:{0}}}", values[1]), values[0]);
            }
            catch
            {
                return values[0];
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
