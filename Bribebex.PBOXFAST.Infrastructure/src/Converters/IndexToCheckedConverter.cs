/*
 * Ties a checked state to one chosen value. A control is checked when the bound value's text
 * equals its converter parameter, and checking it writes that parameter back to the source.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class IndexToCheckedConverter : InstanceMarkupExtension<IndexToCheckedConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool check = false;

            // Null gives false. Otherwise the test is an exact, case-sensitive string match, so 1
            // and 1.0 differ, and a null parameter throws.
            if (value != null)
            {
                if (IsNumeric(value.ToString()))
                {
                    if (value.ToString() == parameter.ToString())
                    {
                        check = true;
                    }
                }
                else
                {
                    if (value.ToString() == parameter.ToString())
                    {
                        check = true;
                    }
                }
            }
            return check;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking returns null, and the value must be a bool or the unbox throws.
            if (!(bool)value)
            {
                return null;
            }
            return parameter;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public bool IsNumeric(string value)
        {
            // Accepts an optional sign, digits, an optional point and more digits. So 12.5 and -3
            // match, and so do the empty string and a lone point.
            return Regex.IsMatch(value, @"^[+-]?\d*[.]?\d*$");
        }
    }
}
