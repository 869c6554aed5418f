/*
 * Turns a colour string of the form "R:G:B" into an opaque brush, so "255:0:0" gives red; null, or
 * fewer than three parts, gives black.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.Common.Converter
{
    public class ThermoDynamicConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
              return new SolidColorBrush( Colors.Black);
            }
            else
            {
                var colors = value.ToString().Split(':');
                if (colors.Length < 3)
                    return new SolidColorBrush(Colors.Black);

                // Each part must parse as a byte from 0 to 255. Parts past the third are ignored,
                // and a non-numeric or out-of-range part throws from Convert.ToByte.
                var color = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, System.Convert.ToByte(colors[0]), System.Convert.ToByte(colors[1]), System.Convert.ToByte(colors[2])));
                return color;
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
