/*
 * Passes bound values through unchanged in both directions and returns null as null.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using Bribebex.PBOXFAST.StrategyMonitor;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.StrategyMonitor.Converters
{
    public class ValueConverter : InstanceMarkupExtension<ValueConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value is passed through before GetType is called.
            if (value == null)
                return value;
            Type t = value.GetType();
            // Unboxing an int or a double and returning it boxes it again as the same type, so
            // every branch yields an equal value of the value's own type; targetType and parameter
            // are ignored.
            if (t == typeof(int))
                return (int)value;
            else if (t == typeof(double))
                return (double)value;
            else
                return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The edited value goes back to the source as-is, with no parsing to the source type.
            return value;
        }
    }
}
