/*
 * Maps a status code, compared as text, to a display label. Any code other than "0", "1" or "2"
 * gives an empty string.
 */
using System;

using Bribebex.WPF.Core.MarkupExtensions;
using System.Windows.Data;
using System.Globalization;

namespace Bribebex.PTrade.Stock.Advance.Converters
{
    public class NightEntrustStatusConvert : InstanceMarkupExtension<NightEntrustStatusConvert>, IValueConverter
    {

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matching on ToString() makes an int, char or string holding the same digit map to
            // the same label. A null value throws NullReferenceException.
            switch (value.ToString())
            {
                case "1":
                    return "预埋单";
                case "0":
                    return "未生成";
                case "2":
                    return "生成";
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
