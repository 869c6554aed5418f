/*
 * Converts one boolean, values[0], into status text, direction text or a brush for a reverse-repo
 * row, with the converter parameter picking the output. Every branch reads only values[0] and
 * casts it directly, so it must be a boxed bool. In each branch, false and true each map to one
 * fixed result. Unmatched parameters return null, and ConvertBack is not supported, so bindings
 * must be one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Stock.Converters
{
    /// <summary>
    /// 逆回购样式转换器
    /// </summary>
    public class ReverseRepoStyleConverter : InstanceMarkupExtension<ReverseRepoStyleConverter>, IMultiValueConverter
    {
        //values[0]:是否开仓
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be non-null. Branches are compared in order and the first exact
            // match wins.
            if (parameter.ToString() == "状态")
            {
                if (!(bool)values[0])
                {
                    return DisplayText.TEXT_WAITORDER;
                }
                return DisplayText.TEXT_ORDERED;
            }
            else if (parameter.ToString() == "方向颜色")
            {
                SolidColorBrush redBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF02317"));
                SolidColorBrush greenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0ABA4F"));

                // false gives greenBrush and true gives redBrush. "方向背景色" and "前景色" below repeat
                // this choice with the same two colour strings, while "背景色" uses a different pair.
                if (!(bool)values[0])
                {
                    return greenBrush;
                }
                return redBrush;
            }
            else if (parameter.ToString() == "方向背景色")
            {
                SolidColorBrush redBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF02317"));
                SolidColorBrush greenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0ABA4F"));

                if (!(bool)values[0])
                {
                    return greenBrush;
                }
                return redBrush;
            }
            else if (parameter.ToString() == "方向")
            {
                // false gives TEXT_CLOSE_POSITION and true gives TEXT_OPEN_POSITION, so this
                // follows the same flag as the status branch, where false gives TEXT_WAITORDER.
                if (!(bool)values[0])
                {
                    return DisplayText.TEXT_CLOSE_POSITION;
                }
                return DisplayText.TEXT_OPEN_POSITION;
            }
            else if (parameter.ToString() == "前景色")
            {
                SolidColorBrush redBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF02317"));
                SolidColorBrush greenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0ABA4F"));

                if (!(bool)values[0])
                {
                    return greenBrush;
                }
                return redBrush;
            }
            else if (parameter.ToString() == "背景色")
            {
                // New brushes are built on each call, so no brush instance is shared between rows.
                SolidColorBrush redBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFCE9E9"));
                SolidColorBrush greenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF8FCF9"));

                if (!(bool)values[0])
                {
                    return greenBrush;
                }
                return redBrush;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return base.ProvideValue(serviceProvider);
        }
    }
}
