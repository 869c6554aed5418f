using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.OTCFund.Converters
{
    /// <summary>
    /// 时间转换器
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    [ExcludeFromCodeCoverage]
    public class TimeConverter : InstanceMarkupExtension<TimeConverter>, IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strSecond = value?.ToString();
            // Zero or null means no time, shown as empty text.
            if (strSecond == null || strSecond == "0")
                return string.Empty;

            DateTime time;
            // Left padding restores the dropped leading zero of integer times, e.g. 93005 becomes
            // 093005, parsed as 09:30:05.
            if (!DateTime.TryParseExact(strSecond.PadLeft(6, '0'), "HHmmss", null, DateTimeStyles.None, out time))
                return strSecond;

            // The HH pattern always yields two digits, so the result is already eight characters,
            // e.g. 09:30:05.
            return String.Format("{0:HH:mm:ss}", time).PadLeft(8, '0');
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Display only; converting back is not supported.
            throw new NotImplementedException();
        }
        #endregion


        #region IMarkupExtension members
        /// <summary>
        /// 通过继承<see cref="MarkupExtension"/>标记扩展来实现自定义标记扩展。
        /// </summary>
        /// <param name="serviceProvider">XAML标记扩展开始的信息。</param>
        /// <returns>
        /// 标记扩展的对象值。
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        #endregion
    }
}
