/*
 * Maps a value to its integer remainder modulo 2, so 7 gives 1 and 4 gives 0, and null gives 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.PTrade.DayTrade.Converters
{
    public class IndexAltergroundConverter
        : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return 0;
            }
            // The C# remainder keeps the sign, so -3 gives -1.
            return System.Convert.ToInt32(value) % 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
