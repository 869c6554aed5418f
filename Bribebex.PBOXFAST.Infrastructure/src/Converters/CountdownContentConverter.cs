/*
 * Formats the bound countdown number into a notice that market data will be fetched again after
 * that many seconds. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class CountdownContentConverter : InstanceMarkupExtension<CountdownContentConverter>, IValueConverter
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
            // The value must be non-null; for example, 5 becomes "5秒后重新获取行情数据".
            return string.Format("{0}秒后重新获取行情数据", value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
