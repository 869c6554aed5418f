using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 取反值转换器
    /// </summary>
    public class NegativeConvert : IValueConverter
    {
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null binding source yields zero.
            if (value == null)
                return 0;

            // The cast only succeeds for a boxed int; a long, double or string value throws
            // InvalidCastException rather than converting.
            var integer = (int)value;
            return -integer;
        }


        /// <summary>
        /// 回转
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null target value yields zero, as in Convert.
            if (value == null)
                return 0;

            // Unboxing only accepts int, and in an unchecked context int.MinValue negates to
            // itself.
            var integer = (int)value;
            return -integer;
        }
    }
}
