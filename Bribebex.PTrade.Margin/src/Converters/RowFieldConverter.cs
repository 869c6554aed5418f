using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Margin.Converters
{
    /// <summary>
    /// The value of the row's field that the converter parameter names: the cells of the margin
    /// history deals (QueryMarginHisDealView, its "SE" resource) show a deal's amounts, prices and
    /// fees this way. A row without that field shows nothing.
    /// </summary>
    public class RowFieldConverter : InstanceMarkupExtension<RowFieldConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.GetType().GetProperty(parameter as string ?? string.Empty)?.GetValue(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cells are read-only: nothing goes back to the row.
            return Binding.DoNothing;
        }
    }
}
