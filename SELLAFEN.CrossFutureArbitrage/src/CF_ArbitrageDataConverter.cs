/*
 * Two WPF value converters show an enum value as its name and turn a name back into the enum, one
 * for ArbitrageDirectionEnum and one for ArbitrageDirections.
 */
using SELLAFEN.Common;
using System;
using System.Windows.Data;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class ArbitrageDirectionEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null displays as an empty string; any other value shows its ToString text.
            if (value == null)
                return "";
            else
                return value.ToString();
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Enum.Parse is case-sensitive and also accepts numeric text. Text that is neither a
            // member name nor a number throws ArgumentException, and a null value throws on
            // ToString.
            return (ArbitrageDirectionEnum)Enum.Parse(typeof(ArbitrageDirectionEnum), value.ToString());
        }
    }
    public class ArbitrageDirectionsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "";
            else
                return value.ToString();
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Same parsing rules as above, applied to ArbitrageDirections.
            return (ArbitrageDirections)Enum.Parse(typeof(ArbitrageDirections), value.ToString());
        }
    }
}
