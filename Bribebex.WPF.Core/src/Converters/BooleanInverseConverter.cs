using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.WPF.Core.Converters
{
    /// <summary>
    /// 布尔值取反转换器
    /// </summary>
    public class BooleanInverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
