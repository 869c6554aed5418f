/*
 * Binding converter that subtracts 4 from a boxed double in both directions, so 100 becomes 96.
 * Any other value type throws InvalidCastException on the cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.PTrade.SmartInvest
{
    public class CalcControlWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value - 4;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value - 4;
        }
    }
}
