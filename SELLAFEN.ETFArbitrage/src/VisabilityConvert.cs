/*
 * One-way WPF converter that turns a char code into Visible or Collapsed. Codes '0' and '1' count
 * as true and all others as false, and the converter parameter decides whether that result is kept
 * or inverted.
 */
using SELLAFEN;
using System;
using System.Globalization;

namespace SELLAFEN.ETFArbitrage
{
    public class VisabilityConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                char type = (char)value;
                // The parameter must be an integer in text form. A null or non-numeric parameter
                // throws and ends in the catch, just like a value that is not a char.
                int parameterValue = int.Parse(parameter.ToString());
                bool res = true;

                if (type != '0' && type != '1')
                {
                    res = false;
                }

                // Only a parameter of exactly 1 keeps the result, and any other integer inverts
                // it. For value '3', parameter 1 leaves false, giving Collapsed, while parameter 0
                // flips it to true, giving Visible.
                if (parameterValue != 1)
                {
                    res = !res;
                }

                if (res)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
            catch
            {
                // Any failure shows the element rather than hiding it.
                return System.Windows.Visibility.Visible;
            }
        }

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
