/*
 * Maps a bool binding value to Visible or Collapsed, and Inverse swaps the two results. Because
 * ProvideValue returns the instance itself, each XAML use gets its own object, so an Inverse set
 * on one use does not leak into the others.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.WPF.Core.Converters
{
    /// <summary>
    /// 布尔值转可见性转换器
    /// </summary>
    public class BooleanToVisibilityConverter : InstanceMarkupExtension<BooleanToVisibilityConverter>, IValueConverter
    {
        /// <summary>
        /// 是否执行反向转换模式
        /// </summary>
        public bool Inverse { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BooleanToVisibilityConverter()
        {
            Inverse = false;
        }

        /// <summary>
        /// 正向转换
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">当前语言环境</param>
        /// <returns>True表示可见，False表示隐藏</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With Inverse false, true becomes Visible and false becomes Collapsed; with Inverse
            // true, true becomes Collapsed and false becomes Visible. The value must be a boxed
            // bool for the cast to succeed.
            if (!this.Inverse)
            {
                if ((bool)value)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            else
            {
                if ((bool)value)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that use this converter must be one-way, because writing a value back
            // throws.
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
