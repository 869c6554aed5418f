/*
 * Picks a style key name for a date button from two inputs: the converter parameter chooses the
 * size variant, and the first bound value chooses whether the Days variant is used.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Stock.Converters
{
    public class BondResaleStyleConverter : InstanceMarkupExtension<BondResaleStyleConverter>, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be non-null: "1" selects the default size, "2" Large and "3"
            // Small, and any other text returns null.
            if (parameter.ToString() == "1")
            {
                // values[0] must be a bool, and true appends -Days, so parameter "2" with true
                // yields DateButton-Large-Days.
                if (!((bool)values[0]))
                {
                    return "DateButton";
                }
                else
                {
                    return "DateButton-Days";
                }
            }

            if (parameter.ToString() == "2")
            {
                if (!((bool)values[0]))
                {
                    return "DateButton-Large";
                }
                else
                {
                    return "DateButton-Large-Days";
                }
            }

            if (parameter.ToString() == "3")
            {
                if (!((bool)values[0]))
                {
                    return "DateButton-Small";
                }
                else
                {
                    return "DateButton-Small-Days";
                }
            }
            return null;
        }
        /// <summary>
        /// Converting back throws, so only one-way multi-bindings can use this converter.
        /// </summary>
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
