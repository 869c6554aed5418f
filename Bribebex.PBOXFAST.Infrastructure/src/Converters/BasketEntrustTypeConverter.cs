namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// 买卖方向转换
    /// </summary>
    public class BasketEntrustTypeConverter : WPF.Core.MarkupExtensions.InstanceMarkupExtension<BooleanToContentConverter>, IValueConverter
    {
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value">装换值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域信息</param>
        /// <returns> 转换结果</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null direction gives an empty string, so the bound display stays blank instead of
            // showing a direction.
            if (value != null)
            {
                // The comparison is on the ToString text, so any value whose text equals
                // Const.EntrustType.Sell counts, whatever its type. A sell value maps to PBUY.
                if (value.ToString() == Const.EntrustType.Sell)
                    return Const.EntrustType.PBUY;

                // Every other non-null value, including an unknown or empty string, falls through
                // to PSELL.
                return Const.EntrustType.PSELL;
            }

            return string.Empty;
            
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value">装换值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域信息</param>
        /// <returns> 转换结果</returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter: a TwoWay binding that pushes a value back throws here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 实现自定义标记扩展的抽象方法
        /// </summary>
        /// <param name="serviceProvider">服务提供器</param>
        /// <returns>自定义标记扩展处理后的实例对象</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns this instance, so each XAML use of the markup extension gets its own
            // converter object.
            return this;
        }
    }
}
