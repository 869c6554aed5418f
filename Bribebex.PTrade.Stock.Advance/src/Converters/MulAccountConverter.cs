/*
 * A single multi-value converter in which ConverterParameter selects one of many mappings. Every
 * branch reads values[0] as a bool, and two branches also read values[1]. Depending on the branch,
 * the result is a label, a brush, an image path, a colour string, a Visibility or a bool. Branches
 * are tested in order by comparing parameter.ToString() with fixed names. An unrecognised
 * parameter falls through and returns null. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Media;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Stock.Advance.Converters
{
    public class MulAccountConverter : InstanceMarkupExtension<MulAccountConverter>, IMultiValueConverter
    {

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must not be null, because ToString() is called on it before every
            // comparison. In every branch, values[0] must be a boxed bool. A
            // DependencyProperty.UnsetValue arriving while bindings are still resolving fails the
            // cast with InvalidCastException.
            if (parameter.ToString() == "MultiAccountButtonConverter")
            {
                // This branch and the next return the same label when values[0] is true. They
                // differ only in the label returned for false.
                if (!(bool)values[0])
                {
                    return "买入";
                }
                else
                {
                    return "双";
                }
            }

            if (parameter.ToString() == "MultiAccountButtonConverter1")
            {
                if (!(bool)values[0])
                {
                    return "卖出";
                }
                else
                {
                    return "双";
                }
            }
            if (parameter.ToString() == "MultiAccountButtonConverter2")
            {
                if (!(bool)values[0])
                {
                    return "分发";
                }
                else
                {
                    return "投";
                }
            }
            if (parameter.ToString() == "MultiAccountButtonConverter3")
            {
                if (!(bool)values[0])
                {
                    return "生成";
                }
                else
                {
                    return "开始";
                }
            }
            if (parameter.ToString() == "BatchEntertainConverter")
            {
                // The result is true when values[0] is true or when values[1] is null or has empty
                // text. For example, (false, "x") gives false and (false, null) gives true.
                bool bPause = (bool)values[0];
                bool bSresume = false;

                if ((values[1] == null) || (values[1].ToString() == ""))
                {
                    bSresume = true;
                }
                else
                {
                    bSresume = false;
                }
                if (bPause)
                {
                    return true;
                }
                else if (bSresume)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            if (parameter.ToString() == "BatchEntertainConverter1")
            {
                // New brushes are built on every call. BatchEntertainConverter1,
                // BatchEntertainConverter2 and Entertainment behave the same: false returns the
                // second brush and true returns the first.
                SolidColorBrush pause = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFCFCFC"));
                SolidColorBrush resume = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a1f26"));
                if (!(bool)values[0])
                {
                    return resume;
                }
                else
                    return pause;
            }
            if (parameter.ToString() == "BatchEntertainConverter2")
            {
                SolidColorBrush pause = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFCFCFC"));
                SolidColorBrush resume = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a1f26"));
                if (!(bool)values[0])
                {
                    return resume;
                }
                else
                    return pause;
            }
            if (parameter.ToString() == "BatchImgPause")
            {
                if (!(bool)values[0])
                {
                    // Returns a relative path string, not an ImageSource. False gives the pause
                    // image path and true gives the resume image path.
                    return "../Images/Analysis/pause.png";
                }
                else
                    return "../Images/Analysis/resume.png";
            }
            if (parameter.ToString() == "OnlyQuoteDetailCollapsView")
            {
                // True collapses the target and false shows it.
                return (bool)values[0] ? Visibility.Collapsed : Visibility.Visible;
            }
            if (parameter.ToString() == "MulAccountBuyOrSell")
            {
                // The sense is reversed from the first branch: true here gives the label that the
                // first branch returns for false.
                if ((bool)values[0])
                {
                    return "买入";
                }
                else
                {
                    return "卖出";
                }
            }
            if (parameter.ToString() == "Entertainment")
            {
                SolidColorBrush pause = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFCFCFC"));
                SolidColorBrush resume = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a1f26"));
                if (!(bool)values[0])
                {
                    return resume;
                }
                else
                    return pause;
            }
            if (parameter.ToString() == "Entertainment1")
            {
                // Has the same shape as the branches above but uses a different colour pair. False
                // returns the second brush.
                SolidColorBrush pause = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#bb4b7b"));
                SolidColorBrush resume = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2bba68"));
                if (!(bool)values[0])
                {
                    return resume;
                }
                else
                    return pause;
            }
            if (parameter.ToString() == "PriceBackgroudConverter")
            {
                // This branch needs two bools in values. It returns colour strings, not brushes.
                // If neither is set, the first colour is returned. IsBuy takes priority when both
                // are true.
                bool IsBuy = (bool)values[0];
                bool IsSell = (bool)values[1];

                if (!IsBuy && !IsSell)
                    return "#0f111a";
                else if (IsBuy)
                    return "#2c3342";
                else
                    return "#26303e";
            }
            if (parameter.ToString() == "BuySellBackgroundConverter")
            {
                bool IsBuy = (bool)values[0];
                bool IsSell = (bool)values[1];

                // The test order differs from PriceBackgroudConverter. When both are true, !IsBuy
                // is false, so the third colour is used, the same as for buy only. Sell only gives
                // the second colour.
                if (!IsBuy && !IsSell)
                    return "#161821";
                else if (!IsBuy)
                    return "#37292c";
                else
                    return "#273332";
            }
            if (parameter.ToString() == "BatchTxtPause1")
            {
                if (!(bool)values[0])
                {

                    // True shows the target and false collapses it, the reverse of
                    // OnlyQuoteDetailCollapsView.
                    return Visibility.Collapsed;
                }
                else
                    return Visibility.Visible;
            }
            if (parameter.ToString() == "MultiAccountFamilyButton")
            {
                // Uses the same mapping and labels as MulAccountBoolToContentConverter.
                if ((bool)values[0])
                {
                    return "双";
                }
                else
                {
                    return "单";
                }
            }
            // An unknown parameter returns plain null, not Binding.DoNothing or
            // DependencyProperty.UnsetValue, so the target property receives null.
            return null;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Defers to the base markup extension, whereas MulAccountBoolToContentConverter returns
        /// this.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return base.ProvideValue(serviceProvider);
        }
    }
}
