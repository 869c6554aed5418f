/*
 * Binding converter that maps a boxed double to (value - 85) / 10 in both directions, so 285
 * becomes 20. Any other value type throws on the cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.PTrade.SmartInvest
{
    public class CalcControlHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value - 85) / 10;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value - 85) / 10;
        }
    }
}
