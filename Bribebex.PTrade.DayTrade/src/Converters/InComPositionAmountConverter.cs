/*
 * Turns a signed position amount into display text chosen by the converter parameter. Parameter 1
 * gives only the side, 买 for a positive amount and 卖 for zero or negative. Parameter 2 gives the
 * side followed by the grouped magnitude, so -1500 becomes 卖1,500. Any other parameter gives only
 * the grouped magnitude.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.Core;

namespace Bribebex.PTrade.DayTrade.Converters
{
    public class InComPositionAmountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Both casts pass 0 as the default, and a parameter read as 0 takes the final branch.
            int Amount = ObjectHelper.CastTo<int>(value, 0);
            int ConverType = ObjectHelper.CastTo<int>(parameter, 0);

            if (ConverType == 1)
            {
                return Amount <= 0 ? "卖" : "买";
            }
            else if (ConverType == 2)
            {
                if (Amount == 0)
                {
                    // A flat amount gives the integer 0 rather than text.
                    return 0;
                }
                else
                {
                    return (Amount > 0 ? "买" : "卖") + Math.Abs(Amount).ToString("#,##0");
                }
            }

            return Math.Abs(Amount).ToString("#,##0");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
