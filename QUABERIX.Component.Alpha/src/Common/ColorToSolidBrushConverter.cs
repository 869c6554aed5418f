/*
 * Binding converter that wraps a Color in a new SolidColorBrush on each call; it works one way
 * only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.Common
{
    public class ColorToSolidBrushConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value must be a boxed Color; anything else makes the cast throw.
            Color color = (Color)value;
            SolidColorBrush brush;
            brush = new SolidColorBrush(color);
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
