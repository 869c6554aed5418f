/*
 * Turns a bound value into a Visibility by checking whether its text form appears in a
 * semicolon-separated list passed as the converter parameter. A match gives Visible; anything else
 * gives Collapsed, including a null value or a null parameter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Converters
{
    /// <summary>
    /// 根据创建交易的方式控制相关区域显示的转换器
    /// </summary>
    public class FundTradeModeToVisbilityConverter : InstanceMarkupExtension<FundTradeModeToVisbilityConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility ret = Visibility.Collapsed;
            if (value != null && parameter != null)
            {
                var arr = parameter.ToString().Split(';');
                // Matching is exact and case-sensitive on whole entries: with parameter "1;3", a
                // value of 3 gives Visible and 13 gives Collapsed.
                if(arr.Contains(value.ToString()))
                {
                    ret = Visibility.Visible;
                }
            }
            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
