/*
 * Maps a single-character scheme status to its display label. The digits 0 to 9 and the letters d
 * to h each have a label. Any other character is returned as the boxed char itself.
 */
using System;

using Bribebex.WPF.Core.MarkupExtensions;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Bribebex.PTrade.Stock.Advance.Converters
{
    public class SchemeDetailStatusConverter : InstanceMarkupExtension<SchemeDetailStatusConverter>, IValueConverter
    {

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed char. A string such as "1" or an int fails the unboxing
            // cast with InvalidCastException, and null throws NullReferenceException.
            var s = (char)value;
            switch (s)
            {
                case '0':
                    return "生成";
                case '1':
                    return "开始";
                case '2':
                    return "通知";
                case '3':
                    return "成交";
                case '4':
                    return "成功";
                case '5':
                    return "错误";
                case '6':
                    return "撤单/废单";
                case '7':
                    return "执行";
                case '8':
                    return "未成功";
                case '9':
                    return "分发";
                case 'd':
                    return "下降";
                case 'e':
                    return "初始化";
                case 'f':
                    return "恢复";
                case 'g':
                    return "预埋";
                case 'h':
                    return "预埋找钱";
            }
            // Unmapped codes are returned as a char, not a string, so the target shows the raw
            // code. For example, 'x' is displayed as x.
            return s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
