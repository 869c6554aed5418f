/*
 * Shows an element only when the bound node type appears in a slash-separated list given as the
 * converter parameter; otherwise, or when either value is null, the element is collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class NodeTypeToVisibilityConverter : InstanceMarkupExtension<NodeTypeToVisibilityConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            if (value != null && parameter != null)
            {
                // Whole items must match: parameter "Fund/Account" makes "Account" visible, but
                // "Acc" stays collapsed.
                if (Array.IndexOf<string>(parameter.ToString().Split('/'), value.ToString()) != -1)
                {
                    visibility = Visibility.Visible;
                }
            }
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns this instance so the object created in XAML is itself the converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
