/*
 * Returns the static FontAwesome property named by the bound value's text; writing a value back
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.WPF.Core.Converters
{
    public class FontAwesomeConverter : InstanceMarkupExtension<FontAwesomeConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, or a name with no matching property, throws inside the try, and the
            // catch turns that into an empty string.
            try
            {
                return typeof(FontAwesome).GetProperty(value.ToString()).GetValue(null, null);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
