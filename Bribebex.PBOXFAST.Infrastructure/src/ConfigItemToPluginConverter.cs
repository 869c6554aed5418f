/*
 * Converts a configuration item into a plugin for a multi-value binding, by passing the item's
 * "name" attribute to a lookup function bound as the second value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ConfigItemToPluginConverter : InstanceMarkupExtension<ConfigItemToPluginConverter>, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var item = values[0] as ConfigItem;
            var func = values[1] as Func<string, IPlugin>;
            // If either value is missing or of another type, the binding gets null.
            return (item != null && func != null) ? func(item.GetAttribute("name")) : null;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
