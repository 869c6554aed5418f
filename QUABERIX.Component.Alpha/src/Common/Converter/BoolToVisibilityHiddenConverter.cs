/*
 * Converts a binding value to a Visibility that keeps layout space when hidden: null and false
 * give Hidden, true gives Visible, and any value whose runtime type is not bool also gives
 * Visible. Deriving from MarkupExtension lets XAML use it inline. ConvertBack returns null, so it
 * only serves one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace QUABERIX.Component.Alpha.Common.Converter
{
    public class BoolToVisibilityHiddenConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Hidden;
            else if (value.GetType() != typeof(bool))
                return Visibility.Visible;
            else
            {
                var bl = (bool)value;
                if (bl)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
