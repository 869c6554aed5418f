using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace SELLAFEN.Common
{
    /// <summary>
    /// Background of a correlation cell: red for a positive coefficient, green for a negative one,
    /// the stronger the nearer it is to 1 or -1; transparent for a cell that holds no number.
    /// </summary>
    public class CorrelationValueConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double coefficient;
            if (value == null || !double.TryParse(value.ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out coefficient))
                return Brushes.Transparent;
            byte alpha = (byte)(Math.Min(1.0, Math.Abs(coefficient)) * 255);
            return new SolidColorBrush(coefficient >= 0 ? Color.FromArgb(alpha, 255, 0, 0) : Color.FromArgb(alpha, 0, 160, 0));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
