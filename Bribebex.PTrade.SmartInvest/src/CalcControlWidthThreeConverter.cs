/*
 * Binding converter that maps a boxed double to (value - 30) / 3 in both directions, so 330
 * becomes 100 and 0 becomes -10. Non-double values throw on the cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.PTrade.SmartInvest
{
    public class CalcControlWidthThreeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value - 30) / 3;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value - 30) / 3;
        }
    }
}
