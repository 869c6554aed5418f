/*
 * Reports whether a bound collection has any items, as a bool for a summary row's visibility; null
 * gives false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class GridSummaryRowVisibilityConverter : InstanceMarkupExtension<GridSummaryRowVisibilityConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // The value must be usable as IEnumerable<object>: a list of strings qualifies
                // through covariance, but a list of ints does not, and the as cast then passes
                // null to Count.
                return ((value as IEnumerable<object>).Count() > 0) ? true : false;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
