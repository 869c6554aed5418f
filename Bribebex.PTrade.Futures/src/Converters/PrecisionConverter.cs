using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.PTrade.Futures.Converters
{
    /// <summary>
    /// Turns a price tick into the number of decimals it needs: 0.2 gives 1, 0.05 gives 2, 5 gives 0.
    /// </summary>
    public class PrecisionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tick = System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            var text = tick.ToString(CultureInfo.InvariantCulture);
            var dot = text.IndexOf('.');
            return dot < 0 ? 0 : text.TrimEnd('0').Length - dot - 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
