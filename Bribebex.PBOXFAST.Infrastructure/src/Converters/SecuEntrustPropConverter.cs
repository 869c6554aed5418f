/*
 * Builds the display text of an order's entrust property from the EntrustProp entry of the system
 * configuration held by the IoC-resolved global object. Codes are replaced by their configured
 * names where found, and for exchange types FNSH and FOFC the max price levels are appended.
 * Inputs that are not an EntrustQryResponse give null.
 */
using System;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class SecuEntrustPropConverter : InstanceMarkupExtension<SecuEntrustPropConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is EntrustQryResponse)
            {
                var entrust = (value as EntrustQryResponse);
                var root = ((Global)IoC.Get<IGlobal>()).SystemConfig["EntrustProp"];
                // Group "1" of the configuration names the entrust property codes; an unknown code
                // is shown as the raw code.
                var level1 = root.Items.Find(x => x.Value == "1");
                var entrustPropName = level1.HasItem(entrust.EntrustProp) ? level1[entrust.EntrustProp].Name : entrust.EntrustProp;
                if (entrust.ExchangeType == "FNSH" || entrust.ExchangeType == "FOFC")
                {
                    var level2 = root.Items.Find(x => x.Value == "2");
                    var maxPriceLevelsName = level2.HasItem(entrust.MaxPriceLevels.ToString()) ? level2[entrust.MaxPriceLevels.ToString()].Name : entrust.MaxPriceLevels.ToString();
                    // The two parts are joined with a full-width colon; a MaxPriceLevels of 5 with
                    // no configured name for "5" shows as "<property name>：5".
                    return string.Format("{0}：{1}", entrustPropName, maxPriceLevelsName);
                }
                else
                {
                    return entrustPropName;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
