/*
 * Converts an integer time of day, such as 90125, into a DateTime and back. The base class shares
 * one instance across every XAML use.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.WPF.Core.Converters
{
    /// <summary>
    /// 整型时间转换器：将(090125)转换成DateTime类型
    /// </summary>
    public class IntTimeConverter : InstanceMarkupExtension<IntTimeConverter>, IValueConverter
    {
        /// <summary>
        /// 正向转换
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">当前语言环境</param>
        /// <returns>解析成功返回DateTime，否则返回原值</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime date;
            // Padding to six digits restores a dropped leading zero: 90125 becomes "090125", which
            // parses as 09:01:25. NoCurrentDateDefault leaves the date part at the minimum date
            // instead of today. Text that is not a valid time returns the value unchanged.
            if (DateTime.TryParseExact(value.ToString().PadLeft(6, '0'), "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out date))
            {
                return date;
            }
            return value;
        }

        /// <summary>
        /// 反向转换
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">当前语言环境</param>
        /// <returns>源值</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var date = value is DateTime ? (DateTime)value : new DateTime();
            if (value is DateTime)
            {
                // Formatting 09:01:25 gives "090125", which Int32.Parse reads as 90125, the same
                // number Convert accepts; the date part is dropped.
                return Int32.Parse(date.ToString("HHmmss"));
            }
            return value;
        }
    }
}
