/*
 * Builds a title from the converter parameter and the bound code. When both are present the
 * parameter comes first and the code directly after it, so "Code" and "A1" give "CodeA1". When
 * only one is present, that one is returned alone. When neither is present, the result is empty
 * text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.PTrade.DayTrade.Converters
{
    public class StockCodeTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string codeValue = value == null ? string.Empty : value.ToString();
            string paramVal = parameter == null ? string.Empty : parameter.ToString();
            if (codeValue != string.Empty)
            {
                if (paramVal != string.Empty)
                {
                    return paramVal + "" + codeValue;
                }
                else
                {
                    return codeValue;
                }
            }
            else
            {
                if (paramVal != string.Empty)
                {
                    return paramVal;
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
