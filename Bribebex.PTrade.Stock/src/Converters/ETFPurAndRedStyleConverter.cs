/*
 * Maps an ETF order marker in values[0] to display text or a brush, with the converter parameter
 * choosing which. Each parameter branch compares values[0].ToString() with the literals "待委托" and
 * "已委托" and falls back to a default for any other marker. No state is kept between calls, and a
 * parameter that matches no branch yields null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Stock.Converters
{
    /// <summary>
    /// ETF申赎样式转换器
    /// </summary>
    public class ETFPurAndRedStyleConverter : InstanceMarkupExtension<ETFPurAndRedStyleConverter>, IMultiValueConverter
    {
        //values[0]:ETF巳申赎标记

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be non-null because ToString() is called on it directly. Branches
            // are tested in order and the first exact match wins.
            if (parameter.ToString() == "状态")
            {
                string str = values[0].ToString();
                if (str == "待委托")
                {
                    return DisplayText.TEXT_WAITORDER;
                }
                else if (str == "已委托")
                {
                    return DisplayText.TEXT_ORDERED;
                }
                // Any marker other than the two literals lands here, including an empty string.
                return DisplayText.TEXT_SUCCESSED;

            }
            else if (parameter.ToString() == "方向")
            {
                string str = values[0].ToString();
                if (str == "待委托")
                {
                    return DisplayText.TEXT_PURCHASE;
                }
                else if (str == "已委托")
                {
                    return DisplayText.TEXT_REDEMPTION;
                }
                return DisplayText.TEXT_RELATED;
            }
            else if (parameter.ToString() == "方向颜色")
            {
                // Both brushes are built anew on every call, so bound elements never share a brush
                // instance.
                SolidColorBrush redBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF02317"));
                SolidColorBrush greenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0ABA4F"));

                // Only "已委托" selects greenBrush; "待委托" and every other marker get redBrush, unlike
                // the text branches, which treat the two literals separately.
                if (values[0].ToString() == "已委托")
                {
                    return greenBrush;
                }
                return redBrush;
            }
            else if (parameter.ToString() == "方向背景")
            {
                SolidColorBrush redBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFCE9E9"));
                SolidColorBrush greenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF8FCF9"));
                if (values[0].ToString() == "已委托")
                {
                    return greenBrush;
                }
                return redBrush;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // A two-way binding that pushes a value back receives this exception.
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return base.ProvideValue(serviceProvider);
        }
    }
}
