/*
 * Decides whether a TextBlock's tooltip shows. It measures the full text with the block's own font
 * settings and returns Visible only when that width exceeds the width the block actually has;
 * otherwise it returns Collapsed.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace QUABERIX.Component.Alpha.Common.Converter
{
    public class TextBlockToolTipConverters : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-TextBlock value yields Collapsed.
            TextBlock tb = value as TextBlock;
            Visibility visibility = Visibility.Collapsed;
            if (tb == null)
                return visibility;
            Typeface tf = new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch);
            FormattedText ft = new FormattedText(tb.Text, CultureInfo.InvariantCulture,
                                                 tb.FlowDirection, tf, tb.FontSize,
                                                 tb.Foreground);
            // Both widths are rounded to whole units first, so 100.4 against 100 counts as fitting
            // and stays Collapsed.
            if (DoubleRound(ft.WidthIncludingTrailingWhitespace) > DoubleRound(tb.ActualWidth))
            {
                return Visibility.Visible;
            }
            return visibility;
        }
        private double DoubleRound(double num)
        {
            // NaN passes through; any comparison with NaN is false, so the result stays Collapsed.
            if (double.IsNaN(num))
            {
                return double.NaN;
            }
            return Math.Round(num, 0);
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
