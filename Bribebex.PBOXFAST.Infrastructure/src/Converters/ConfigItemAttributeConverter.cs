/*
 * Reads one attribute of a ConfigItem for display; the binding's converter parameter gives the
 * attribute's name.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class ConfigItemAttributeConverter : InstanceMarkupExtension<ConfigItemAttributeConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as ConfigItem;
            // Anything that is not a ConfigItem, null included, passes through unchanged. For a
            // ConfigItem the parameter must be set, because its ToString is called.
            if (item == null)
            {
                return value;
            }

            return item.GetAttribute(parameter.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
