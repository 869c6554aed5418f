/*
 * Maps a one-character status code from '0' to '4' to a display label. Any other character gives
 * an empty string.
 */
using System;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;
using System.Windows;
using System.Globalization;

namespace Bribebex.PTrade.Stock.Advance.Converters
{
    public class SwerveStatusConverter : InstanceMarkupExtension<SwerveStatusConverter>, IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed char. An int 0 or the string "0" throws
            // InvalidCastException rather than reaching default, and null throws
            // NullReferenceException. Unlike SchemeDetailStatusConverter, unknown codes give an
            // empty string instead of the char.
            switch ((char)value)
            {
                case '0':
                    return "预埋";
                case '1':
                    return "开始";
                case '2':
                    return "完成";
                case '3':
                    return "错误";
                case '4':
                    return "废单";
                default:
                    return "";

            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
