/*
 * Decides in XAML bindings whether a batch order button shows, by reading a terminal config string
 * in which each character position belongs to one button. The binding parameter names the button,
 * and the bound value is never read. A '0' at that button's position collapses it; every other
 * case leaves it visible.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 常用功能按钮配置不显示时
    /// </summary>
    public class BatchButtonVisibilityConverter : InstanceMarkupExtension<BatchButtonVisibilityConverter>, IValueConverter
    {
        private const int CONFIG_ID_BATCH_BUTTON_RIGHT_STR = 1013;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no button name there is nothing to look up, so the button stays visible.
            if (parameter == null || string.IsNullOrEmpty(parameter.ToString()))
            {
                return Visibility.Visible;
            }

            string rightStr = TradeHelper.GetTerminalConfigStr(CONFIG_ID_BATCH_BUTTON_RIGHT_STR)?.Trim();
            if (string.IsNullOrEmpty(rightStr))
            {
                return Visibility.Visible;
            }
            var dict = new Dictionary<string, int>
            {
                { "WithdrawAll", 1 },
                { "WithdrawChecked", 2 },
                { "WithdrawBuy", 3 },
                { "WithdrawSell", 4 },
                { "WithdrawCode", 5 },
                { "ClearPosition", 6 }
            };
            var keyStr = parameter.ToString();
            if (dict.TryGetValue(keyStr, out int index))
            {
                // Positions are 1-based. For config "101111" and "WithdrawChecked", index 2 reads
                // rightStr[1], which is '0', so the button collapses. A config shorter than the
                // index leaves the button visible.
                if (rightStr.Length >= index && rightStr[index - 1] == '0')
                {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns this instance, so the markup extension itself serves as the converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
