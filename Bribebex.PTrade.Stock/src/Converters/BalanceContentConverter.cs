/*
 * Formats a bound value for display as the label 可用 followed by the value to two decimals, and
 * returns null for a null value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Stock.Converters
{
    public class BalanceContentConverter : InstanceMarkupExtension<BalanceContentConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A double of 1234.5 becomes 可用1234.50; the f2 specifier only changes values that
                // support formatting.
                return $"{string.Format("可用{0:f2}", value)}";
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns this instance, so the object created in XAML is itself the converter used by the
        /// binding.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
