/*
 * Turns any non-null binding value into Visible and null into Hidden, and can be used directly as
 * a XAML markup extension.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core;
using Bribebex.WPF.Core.MarkupExtensions;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class VisibilityConverter : InstanceMarkupExtension<VisibilityConverter>, IValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden, unlike Collapsed, keeps the element's layout space, so a null value does not
            // shift the surrounding layout.
            Visibility visibility = Visibility.Hidden;
            if (value != null)
            {
                visibility = Visibility.Visible;
            }
            return visibility;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; a two-way binding that writes back throws.
            throw new NotSupportedException();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance created by the XAML parser lets the markup extension itself
            // act as the converter.
            return this;
        }
    }
}
