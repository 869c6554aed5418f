/*
 * Picks Vertical for a small set of position names and Horizontal otherwise, including for null or
 * empty input.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class OrientationConverter : InstanceMarkupExtension<OrientationConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Orientation result = Orientation.Horizontal;
            // The value's text must hold a dot; the segment after the first dot is tested as a
            // substring of the list, so "Dock.TopLeading" gives Vertical while "Dock.TopCenter"
            // already fails the Leading check.
            if (value != null && !string.IsNullOrEmpty(value.ToString())
                && value.ToString().Contains("Leading")
                && "TopLeading/BottomLeading/LeftCenter/BottomCenter".Contains(value.ToString().Split('.')[1]))
            {
                result = Orientation.Vertical;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
