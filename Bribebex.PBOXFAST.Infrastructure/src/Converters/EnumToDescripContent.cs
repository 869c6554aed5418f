/*
 * Shows an enum value by the text of its DescriptionAttribute, falling back to the member name
 * when none is declared. Conversion back is not supported.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class EnumToDescripContent : InstanceMarkupExtension<EnumToDescripContent>, IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a non-null enum; anything else throws.
            var en = (Enum)value;
            return GetEnumDesc(en);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private string GetEnumDesc(Enum en)
        {
            // The field is found by the value's name. An undefined value such as 7 has the
            // ToString "7", finds no field and yields an empty string.
            System.Reflection.FieldInfo fieldInfo = en.GetType().GetField(en.ToString());
            if (fieldInfo == null)
                return "";
            DescriptionAttribute attribute = fieldInfo.GetCustomAttributes(false).OfType<DescriptionAttribute>().Cast<DescriptionAttribute>().SingleOrDefault();
            return attribute != null ? attribute.Description : en.ToString();
        }

    }
}
