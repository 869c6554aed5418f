/*
 * Turns the bound value's text into the IConfigPlugin that IoC returns for that key, so a binding
 * can go from a plugin key to the plugin object.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class PluginToViewModelConverter : InstanceMarkupExtension<PluginToViewModelConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws at ToString before IoC is asked.
            return IoC.Get<IConfigPlugin>(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
