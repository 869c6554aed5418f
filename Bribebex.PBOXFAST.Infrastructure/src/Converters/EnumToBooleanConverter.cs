/*
 * Binds a bool target to whether the bound enum equals the parameter, and writes the parameter
 * back when the target becomes true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class EnumToBooleanConverter : InstanceMarkupExtension<EnumToBooleanConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both sides are compared as strings, so a parameter of "Open" matches an enum member
            // named Open. A null parameter throws.
            return value != null && value.ToString().Equals(parameter.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False or null returns Binding.DoNothing, which leaves the source unchanged instead
            // of clearing it.
            if (value == null || !value.Equals(true))
                return Binding.DoNothing;

            return parameter;
        }
    }
}
