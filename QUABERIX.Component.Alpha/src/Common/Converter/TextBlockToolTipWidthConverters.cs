/*
 * Gives a tooltip width for a TextBlock whose text does not fit. It measures the text with the
 * block's font settings and returns the FormattedText MinWidth when that measured width exceeds
 * the block's actual width; otherwise it returns 0.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.Common.Converter
{
    public class TextBlockToolTipWidthConverters : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TextBlock tb = value as TextBlock;
            double width = 0;
            if (tb == null)
                return width;
            Typeface tf = new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch);
            FormattedText ft = new FormattedText(tb.Text, CultureInfo.InvariantCulture,
                                                 tb.FlowDirection, tf, tb.FontSize,
                                                 tb.Foreground);
            // Widths are rounded to whole units before comparing, so 120.4 against 120 counts as
            // fitting and gives 0.
            if (DoubleRound(ft.WidthIncludingTrailingWhitespace) > DoubleRound(tb.ActualWidth))
            {
                width = ft.MinWidth;
                return width;
            }
            return width;
        }
        private double DoubleRound(double num)
        {
            // A NaN width makes the comparison false, so the result is 0.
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
