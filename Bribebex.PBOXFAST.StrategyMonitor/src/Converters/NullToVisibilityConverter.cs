/*
 * Hides an element when its bound value is null or renders as empty text, and shows it otherwise;
 * only the forward direction is implemented.
 */
using Bribebex.WPF.Core.MarkupExtensions;
using System;
using System.Windows.Data;
using System.Windows;

namespace Bribebex.PBOXFAST.StrategyMonitor.Converters
{
    /// <summary>
    /// ¿Õ×Ö·ûÔ­Ê¼×ª»»Æ÷
    /// </summary>
    public class NullToVisibilityConverter : InstanceMarkupExtension<NullToVisibilityConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Collapsed;
            // A non-null value whose ToString is empty, such as an empty string, is also
            // collapsed, while whitespace-only text stays Visible.
            if (value.ToString() == string.Empty)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
