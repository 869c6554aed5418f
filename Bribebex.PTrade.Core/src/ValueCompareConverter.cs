/*
 * Turns a bound number into a boolean for XAML triggers by comparing it with the converter
 * parameter, using the operator set in markup.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Core
{
    public class ValueCompareConverter : InstanceMarkupExtension<ValueCompareConverter>, IValueConverter
    {
        public TriggerOperator Operator { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double value1 = 0, value2 = 0;
            // Any exception keeps whatever values were already set. A null value throws on
            // ToString, so both values stay 0 and the comparison is 0 against 0.
            try
            {
                // Percent text is scaled by 100, so "12.5%" becomes 1250. The parameter is not
                // scaled, so thresholds for such values must be written in that scaled form.
                if (value.ToString().Contains("%"))
                {
                   value1 = ObjectHelper.CastTo<double>(value.ToString().Replace("%", ""), 0) * 100;
                }
                else
                {
                    value1 = ObjectHelper.CastTo<double>(value, 0);
                }
                
                value2 = ObjectHelper.CastTo<double>(parameter, 0);
            }
            catch (Exception)
            {
              
            }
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
                // Any operator outside the five handled cases returns false.
                default:
                    return false;
            }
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
