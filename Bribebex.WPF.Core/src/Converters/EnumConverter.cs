/*
 * Turns an enum value into the text EnumHelper.GetDescription returns for it and leaves any other
 * value unchanged. The base class hands one shared instance to every XAML use, and writing a value
 * back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.WPF.Core.Converters
{
    public class EnumConverter : InstanceMarkupExtension<EnumConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum)
            {
                return EnumHelper.GetDescription(value as Enum);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
