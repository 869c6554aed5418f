/*
 * Maps a Chinese trade-direction label to an English code for WPF bindings: the sell label (卖出)
 * gives "SALE", the buy label (买入) gives "BUY", and anything else gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Stock.Basket.Converter
{
    /// <summary>
    /// 委托方向到字段的转换
    /// </summary>
    public class EntrustDirectionToDescrip : InstanceMarkupExtension<EntrustDirectionToDescrip>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The null-conditional call sends a null value to the default case instead of
            // throwing.
            switch (value?.ToString())
            {
                case "卖出":
                    return "SALE";
                case "买入":
                    return "BUY";
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings using this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
