/*
 * Prefixes the bound value with one of two side labels chosen by ConverterParameter. A null value
 * gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Controls;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Stock.Advance.Converters
{
    public class QuickEntrustButtonContentConverter : InstanceMarkupExtension<QuickEntrustButtonContentConverter>, IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string id = string.Empty;
            if (value != null)
            {
                // Convert.ToChar(string) needs a one-character string, so "10" throws
                // FormatException. "1" selects the first prefix and any other single character
                // selects the second. For example, value 100 with parameter "1" gives the first
                // label followed by "100".
                id = System.Convert.ToChar(parameter.ToString()) == '1' ? string.Format("{0}{1}", "买入", value.ToString()) : string.Format("{0}{1}", "卖出", value.ToString());
            }
            return id;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
