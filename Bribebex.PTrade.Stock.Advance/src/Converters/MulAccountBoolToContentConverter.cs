/*
 * Turns a bound bool into one of two single-character labels. The conversion works one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Controls;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Stock.Advance.Converters
{
    public class MulAccountBoolToContentConverter : InstanceMarkupExtension<MulAccountBoolToContentConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires a bool. A null value throws NullReferenceException, and
            // any other type throws InvalidCastException.
            if ((bool)value)
            {
                return "双";
            }
            else
            {
                return "单";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns this instance, so XAML that uses the converter as a markup extension receives
        /// the object it just constructed.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
