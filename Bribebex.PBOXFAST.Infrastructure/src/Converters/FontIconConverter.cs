/*
 * Turns an icon key into the value of the same-named property on IconFont, read through reflection
 * with no target object, so the property is expected to be static.
 */
using System;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class FontIconConverter : InstanceMarkupExtension<FontIconConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string iconKey = value.ToString();
            if (!string.IsNullOrEmpty(iconKey))
            {
                var property = typeof(IconFont).GetProperty(iconKey);
                // Names match case-sensitively; an unknown or empty key gives null.
                if (property != null) return property.GetValue(null, null);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
