/*
 * One-way WPF converter that maps a single char code from '0' to '6' to a fixed display string and
 * maps any other char to an empty string.
 */
using SELLAFEN;
using System;
using System.Globalization;

namespace SELLAFEN.ETFArbitrage
{
    public class TextConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Unboxing needs a boxed char exactly, so a string "1" or an int 1 throws here and
                // falls into the catch.
                switch ((char)value)
                {
                    case '0': return "영";
                    case '1': return "劤";
                    case '2': return "렷";
                    case '3': return "菉";
                    case '4': return "종|菉량";
                    case '5': return "MA歩關";
                    case '6': return "拚준歩";
                    default: return "";
                }
            }
            catch
            {
                // On a bad input the result is an empty string, the same as an unknown code.
                return "";
            }
        }

        /// <summary>
        /// Conversion is one-way, and any attempt to write back through the binding throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
