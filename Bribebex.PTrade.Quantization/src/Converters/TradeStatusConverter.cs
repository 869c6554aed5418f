/*
 * Maps an integer trade-status code to its Chinese display label for WPF bindings. Used as a XAML
 * markup extension, it hands back this converter instance.
 */
using System;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Quantization.Converters
{
    /// <summary>
    /// 交易状态转换器
    /// </summary>
    public class TradeStatusConverter : InstanceMarkupExtension<TradeStatusConverter>, IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // "value as int?" is null for anything that is not a boxed int, such as a long or a
            // string, so those values fall through to the unknown label.
            switch (value as int?)
            {
                case 0: return "买入";
                case 1: return "买入撤销";
                case 2: return "卖出";
                case 3: return "卖出撤销";
                case 4: return "开户";
                case 5: return "撤单";
            }
            return "未知";
        }

        /// <summary>
        /// ConvertBack repeats the forward mapping from code to label instead of turning a label
        /// back into a code.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value as int?)
            {
                case 0: return "买入";
                case 1: return "买入撤销";
                case 2: return "卖出";
                case 3: return "卖出撤销";
                case 4: return "开户";
                case 5: return "撤单";
            }
            return "未知";
        }

        #endregion

        /// <summary>
        /// Returning this lets XAML use the class directly as a markup extension and get this
        /// converter instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
