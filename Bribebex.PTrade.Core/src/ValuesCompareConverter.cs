/*
 * Compares two bound values for XAML multi-bindings and returns a boolean from the operator set in
 * markup; the converter parameter is ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Core
{
    public class ValuesCompareConverter : InstanceMarkupExtension<ValuesCompareConverter>, IMultiValueConverter
    {
        public TriggerOperator Operator { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first two values are read, so the binding must supply at least two. Each is
            // cast to double with 0 passed as the fallback.
            var value1 = ObjectHelper.CastTo<double>(values[0], 0);
            var value2 = ObjectHelper.CastTo<double>(values[1], 0);
            switch (Operator)
            {
                case TriggerOperator.Great:
                    return value1 > value2;
                case TriggerOperator.GreatEqual:
                    return value1 >= value2;
                case TriggerOperator.Equal:
                    return value1 == value2;
                case TriggerOperator.LessEqual:
                    return value1 <= value2;
                case TriggerOperator.Less:
                    return value1 < value2;
                // Any operator outside the five handled cases yields false.
                default:
                    return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns this instance, so the markup extension itself serves as the converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
