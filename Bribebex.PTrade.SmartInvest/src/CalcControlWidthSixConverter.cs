/*
 * Binding converter that maps a boxed double to (value - 50) / 6 in both directions, so 650
 * becomes 100 and inputs below 50 go negative. An int or null source throws on the cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 六列
    /// </summary>
    public class CalcControlWidthSixConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value - 50) / 6;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value - 50) / 6;
        }
    }
}
