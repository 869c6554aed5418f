/*
 * Multiplies a numeric binding value by Divisor on the way in and divides it back on the way out.
 * With the default of 100, 0.25 is shown as 25, and 25 is stored as 0.25.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.WPF.Core.Converters
{
    /// <summary>
    /// 百分率转换器
    /// </summary>
    public class PercentConverter : InstanceMarkupExtension<PercentConverter>, IValueConverter
    {
        /// <summary>
        /// 除数
        /// </summary>
        public double Divisor { get; set; }

        public PercentConverter()
        {
            Divisor = 100;
        }

        /// <summary>
        /// 正向转换方法
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // double.Parse reads the value's text with the current culture's number format.
                return double.Parse(value.ToString()) * Divisor;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                return double.Parse(value.ToString()) / Divisor;
            }
            return null;
        }

        /// <summary>
        /// Returning this keeps each XAML use's Divisor separate from the base class's shared
        /// instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
