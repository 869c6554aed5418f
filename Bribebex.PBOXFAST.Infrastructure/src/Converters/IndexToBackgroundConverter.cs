/*
 * Builds an alternating row style name from an index. The converter parameter is a prefix: odd
 * indexes get .Background.Single and even ones get .Background.Double.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class IndexToBackgroundConverter : InstanceMarkupExtension<IndexToBackgroundConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must read as an int. Index 3 with parameter Gray gives
            // Gray.Background.Single, and 0 gives Gray.Background.Double. A negative odd index
            // also counts as odd, because its remainder is -1.
            int index = int.Parse(value.ToString());
            string color = parameter.ToString();
            if (index % 2 != 0)
            {
                return color + ".Background.Single";
            }

            return color + ".Background.Double";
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
