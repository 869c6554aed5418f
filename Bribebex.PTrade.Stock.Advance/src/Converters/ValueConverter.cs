using System;
using Bribebex.WPF.Core.MarkupExtensions;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Bribebex.PTrade.Stock.Advance.Converters
{
    public class ValueConverter : InstanceMarkupExtension<ValueConverter>, IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Passes every value through unchanged. The int and double branches only re-box the
            // same value. A null value is returned as is.
            Type t = value == null ? null : value.GetType();
            if (t == typeof(int))
            {
                return (int)value;
            }
            if (t == typeof(double))
            {
                return (double)value;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value; 
        }
        #endregion

    }
}
