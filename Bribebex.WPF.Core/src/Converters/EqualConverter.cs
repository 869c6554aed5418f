/*
 * Reports whether a bound value equals the converter parameter; going back, it turns true into the
 * parameter and false into null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.WPF.Core.Converters
{
    /// <summary>
    /// 相等判断转换器
    /// </summary>
    public class EqualConverter : InstanceMarkupExtension<EqualConverter>, IValueConverter
    {
        /// <summary>
        /// 判断转换器
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">当前语言环境</param>
        /// <returns>布尔值</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // object.Equals checks type as well as content, so a string parameter such as "1"
            // never matches an int value 1.
            if (object.Equals(value, parameter))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 回退方法
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The incoming value must be a boxed bool.
            if ((bool)value)
            {
                return parameter;
            }
            return null;
        }
    }
}
