/*
 * Turns a bool into one of two fixed button texts: "查看参数" for false and "隐藏参数" for true, for
 * one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    /// <summary>
    /// 布尔型转换为展开或收起字符串
    /// </summary>
    public class BooleanToContentConverter : InstanceMarkupExtension<BooleanToContentConverter>, IValueConverter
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
            var result = "查看参数";
            // The value must be a boxed bool. A null or any other type makes the unboxing cast
            // throw instead of falling back to the default text.
            if ((bool)value == true)
            {
                result = "隐藏参数";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns this converter instance itself as the markup value.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
