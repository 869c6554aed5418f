/*
 * Converts a bound double column width, subtracting 3 when the converter parameter is "H" and
 * nothing otherwise. Values that are not doubles pass through unchanged.
 */
using System;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Quantization.Converters
{
    /// <summary>
    /// 表格列宽转换器
    /// </summary>
    public class WidthConverter : InstanceMarkupExtension<WidthConverter>, IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // parameter must not be null because ToString is called on it. For example, 120.0 with
            // "H" gives 117.0.
            double sp = parameter.ToString() == "H" ? 3 : 0;
            if (value is double)
                return (double)value - sp;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way only.
            throw new NotImplementedException();
        }



        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
