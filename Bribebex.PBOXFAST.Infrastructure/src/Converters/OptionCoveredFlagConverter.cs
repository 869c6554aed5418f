/*
 * Maps a single-character covered flag to one of two display labels.
 */
using System;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class OptionCoveredFlagConverter : InstanceMarkupExtension<OptionCoveredFlagConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed char; '1' gives "非备兑" and any other character, such as
            // '0', gives "备兑".
            return ((char)value != '1') ? "备兑" : "非备兑";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
