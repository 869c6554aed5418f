/*
 * Maps a bool to a WPF Visibility for bindings: true shows the element and false collapses it, so
 * it takes no layout space. Setting Inverse swaps the two.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class BooleanToVisibilityConverter : InstanceMarkupExtension<BooleanToVisibilityConverter>, IValueConverter
    {
        /// <summary>
        /// When true, the mapping is swapped: true gives Collapsed and false gives Visible. The
        /// constructor starts it as false.
        /// </summary>
        public bool Inverse { get; set; }

        public BooleanToVisibilityConverter()
        {
            this.Inverse = false;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed with (bool), so a null or non-bool value throws instead of
            // being converted.
            if (parameter != null && parameter.ToString() == "T2F")
            {
                if (!this.Inverse)
                {
                    if ((bool)value)
                        return Visibility.Visible;
                    return Visibility.Collapsed;
                }
                if ((bool)value)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
            if (!this.Inverse)
            {
                if ((bool)value)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            if ((bool)value)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
