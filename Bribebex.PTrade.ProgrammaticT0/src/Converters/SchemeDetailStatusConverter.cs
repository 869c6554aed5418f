/*
 * Turns a status character into the value a one-way WPF binding displays: codes '0' to '9' and 'd'
 * to 'h' each map to a fixed string, and any other character is handed back unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.ProgrammaticT0.Converters
{
    public class SchemeDetailStatusConverter : InstanceMarkupExtension<SchemeDetailStatusConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs a boxed char, so a value of any other type, or null, throws instead
            // of reaching the default branch.
            char status = (char)value;
            switch (status)
            {
                case '0':
                    return "";
                case '1':
                    return "";
                case '2':
                    return "";
                case '3':
                    return "";
                case '4':
                    return "";
                case '5':
                    return "";
                case '6':
                    return "";
                case '7':
                    return "";
                case '8':
                    return "";
                case '9':
                    return "";
                case 'd':
                    return "";
                case 'e':
                    return "";
                case 'f':
                    return "";
                case 'g':
                    return "";
                case 'h':
                    return "";
                // Returns the boxed char rather than a string, so unknown codes still appear in
                // the bound text.
                default:
                    return status;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target binding is supported.
            throw new NotSupportedException();
        }
    }
}
