/*
 * Converts a bound value into a per-unit cost price by dividing it by the contract multiplier
 * times the trade direction, with the multiplier looked up from the loaded contract list by code.
 * values[0] must be a boxed double, values[1] the contract code and values[2] an integer
 * direction.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Bribebex.TradeApi;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class CTPCostPriceConverter : InstanceMarkupExtension<CTPCostPriceConverter>, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double price = (double)values[0];
                string code = values[1].ToString();
                int tradeDirection = int.Parse(values[2].ToString());
                var futuQryContractCodeResponse = FutuTradeData.ContractCodes.FirstOrDefault(c => c.ContractCode == code);
                if (futuQryContractCodeResponse != null)
                {
                    // Example: 3000 with multiplier 10 and direction 1 gives 300, and direction -1
                    // gives -300. A code not found in the list leaves the price unchanged.
                    price = price / (futuQryContractCodeResponse.Multiplier * tradeDirection);
                }
                return price;
            }
            catch
            {
                // Any failure yields the int 0, for example a missing element, an unparsable
                // direction, or a boxed int in values[0] that the double unboxing rejects.
                return 0;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
