/*
 * Converts a multi-binding's values into text, brushes, colour names, Visibility or bool for a
 * stock order row, with the converter parameter choosing one of many independent branches. Most
 * branches read only values[0] as a boxed bool. "方向tag值", "方向", "申赎状态字体颜色" and "申赎tag颜色" also read
 * values[1], and "方向可见性" reads values[1] and values[2], so the binding must supply that many
 * values for those parameters. Branches are checked in order by exact string comparison; an
 * unknown parameter yields null, and no state is kept between calls.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;
using System.Windows;

namespace Bribebex.PTrade.Stock.Converters
{
    /// <summary>
    /// 证券样式转换器
    /// </summary>
    public class StockStyleConverter : InstanceMarkupExtension<StockStyleConverter>, IMultiValueConverter
    {
        //values[0]:是否买入
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be non-null, since ToString() is called on it for each comparison
            // until one matches.
            if (parameter.ToString() == "类型")
            {
                if (!(bool)values[0])
                {
                    return DisplayText.TEXT_BUY;
                }
                return DisplayText.TEXT_OPEN_POSITION;
            }
            else if (parameter.ToString() == "状态颜色")
            {
                if (!(bool)values[0])
                {
                    return DisplayText.TEXT_SELL;
                }
                return DisplayText.TEXT_CLOSE_POSITION;
            }
            else if (parameter.ToString() == "方向字体颜色")
            {
                if (!(bool)values[0])
                {
                    return "证券买入";
                }
                return "证券卖出";
            }
            else if (parameter.ToString() == "状态")
            {
                if (!(bool)values[0])
                {
                    return DisplayText.TEXT_WAITORDER;
                }
                return DisplayText.TEXT_ORDERED;
            }
            else if (parameter.ToString() == "方向tag值")
            {
                // Here values[0] is read as a type string, and values[1] counts as present only
                // when it is non-null and not empty. For example, ("ETFMERGE", "x") gives
                // TEXT_RELATED, while ("ETFMERGE", "") or ("STOCK", "x") give TEXT_SUCCESSED.
                string type = values[0].ToString();
                bool ret = false;
                if (values[1] != null && values[1].ToString() != "")
                {
                    ret = true;
                }
                if (type == "ETFMERGE" && ret)
                {
                    return DisplayText.TEXT_RELATED;
                }
                return DisplayText.TEXT_SUCCESSED;
            }
            else if (parameter.ToString() == "方向可见性")
            {
                // ret is true when values[1] is absent, that is null or empty.
                bool ret = false;
                if (values[1] == null || values[1].ToString() == "")
                {
                    ret = true;
                }
                // This branch returns a boxed bool, not a Visibility. The result is false only
                // when values[1] is non-empty, values[2] is not "ETFMERGE" and values[0] is false.
                // values[2] is read first, so it must be non-null even when a later test would
                // decide the result.
                if (values[2].ToString() == "ETFMERGE" && values[1] != null && values[1].ToString() != "")
                {
                    return true;
                }
                else if ((bool)values[0])
                {
                    return true;
                }
                else if (ret)
                {
                    return true;
                }
                return false;
            }
            else if (parameter.ToString() == "方向颜色")
            {
                // false picks greenBrush and true picks redBrush. "方向背景色" and "前景色" make the same
                // choice from the same colour strings, and "背景色" uses a different pair. Both
                // brushes are allocated on every call.
                SolidColorBrush redBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF02317"));
                SolidColorBrush greenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0ABA4F"));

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
            else if (parameter.ToString() == "证券字体颜色")
            {
                if (!(bool)values[0])
                {
                    return DisplayText.TEXT_BUY;
                }
                return DisplayText.TEXT_SELL;
            }
            else if (parameter.ToString() == "方向背景")
            {
                // true collapses the element and false shows it, the inverse of "申赎tag可见性" below.
                return (bool)values[0] ? Visibility.Collapsed : Visibility.Visible;
            }
            else if (parameter.ToString() == "方向")
            {
                // Both values must be boxed bools. values[0] picks the buy or sell pair and
                // values[1] the variant: (true, false) gives TEXT_BUY, (true, true)
                // TEXT_OPEN_POSITION, (false, false) TEXT_SELL and (false, true)
                // TEXT_CLOSE_POSITION.
                bool buy = (bool)values[0];
                bool ret = (bool)values[1];
                if (buy)
                {
                    if (!ret)
                    {
                        return DisplayText.TEXT_BUY;
                    }
                    return DisplayText.TEXT_OPEN_POSITION;
                }
                if (!ret)
                {
                    return DisplayText.TEXT_SELL;
                }
                return DisplayText.TEXT_CLOSE_POSITION;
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
                SolidColorBrush redBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFCE9E9"));
                SolidColorBrush greenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF8FCF9"));

                if (!(bool)values[0])
                {
                    return greenBrush;
                }
                return redBrush;
            }
            else if (parameter.ToString() == "申赎状态字体颜色")
            {
                // Returns a colour name string: (false, false) gives "White", (false, true) gives
                // "Cyan", and values[0] true gives "MediumPurple" whatever values[1] is. "申赎tag颜色"
                // below applies the identical rule.
                bool buy = (bool)values[0];
                bool ret = (bool)values[1];
                if (!(buy || ret))
                {
                    return "White";
                }
                else if (!buy)
                {
                    return "Cyan";
                }
                return "MediumPurple";
            }
            else if (parameter.ToString() == "申赎tag颜色")
            {
                bool buy = (bool)values[0];
                bool ret = (bool)values[1];
                if (!(buy || ret))
                {
                    return "White";
                }
                else if (!buy)
                {
                    return "Cyan";
                }
                return "MediumPurple";
            }
            else if (parameter.ToString() == "申赎tag可见性")
            {
                return !(bool)values[0] ? Visibility.Collapsed : Visibility.Visible;
            }
            else if (parameter.ToString() == "申赎方向")
            {
                // false gives TEXT_PURCHASE and true gives TEXT_REDEMPTION.
                if (!(bool)values[0])
                {
                    return DisplayText.TEXT_PURCHASE;
                }
                return DisplayText.TEXT_REDEMPTION;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // A binding that writes a value back receives this exception.
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return base.ProvideValue(serviceProvider);
        }
    }
}
