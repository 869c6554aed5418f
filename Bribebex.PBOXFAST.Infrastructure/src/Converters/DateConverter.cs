/*
 * Shows eight-digit yyyyMMdd text as yyyy-MM-dd, and writes edited dates back in yyyyMMdd form.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class DateConverter : InstanceMarkupExtension<DateConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime date;
            // Null, or text that is not an exact yyyyMMdd date, gives an empty string rather than
            // an error.
            if (value != null && DateTime.TryParseExact(value.ToString(), "yyyyMMdd", null, DateTimeStyles.None,
                out date))
            {
                return date.ToString(@"yyyy-MM-dd");
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null writes back an empty string. Other values go through Convert.ToDateTime, which
            // throws for text it cannot read as a date.
            return value != null ? System.Convert.ToDateTime(value).ToString(@"yyyyMMdd") : string.Empty;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
