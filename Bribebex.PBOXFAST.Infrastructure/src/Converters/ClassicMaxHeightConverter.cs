/*
 * Computes a height from several bound values: the first value minus all the others, each read
 * from its text as a double.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class ClassicMaxHeightConverter : InstanceMarkupExtension<ClassicMaxHeightConverter>, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any binding has not produced a value yet, UnsetValue is passed on instead of
            // parsing.
            if (Array.IndexOf(values, DependencyProperty.UnsetValue) >= 0)
            {
                return DependencyProperty.UnsetValue;
            }
            // double.Parse uses the current culture. For 600, 40 and 60 the result is 500, the
            // result can go below zero, and an empty array or a null value throws.
            double origin = double.Parse(values[0].ToString());
            for (int i = 1; i < values.Length; i++)
            {
                origin -= double.Parse(values[i].ToString());
            }

            return origin;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return base.ProvideValue(serviceProvider);
        }
    }
}
