/*
 * Binding converter that subtracts 2 from a boxed int in both directions, so 5 becomes 3 and 0
 * becomes -2. Other value types throw on the cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.PTrade.SmartInvest
{
    public class CalcItemCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return  (int)value - 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
           return (int)value - 2;
        }
    }
}
