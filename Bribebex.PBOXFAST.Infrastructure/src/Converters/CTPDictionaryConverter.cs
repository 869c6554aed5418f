/*
 * Looks up a display name for a bound code in the "CTP信息" system dictionary, with the converter
 * parameter choosing which item group to search by key. A null value, or a code that the group
 * does not contain, returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class CTPDictionaryConverter : InstanceMarkupExtension<CTPDictionaryConverter>, IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The global context is fetched on every call, so the lookup reflects whatever
                // configuration is current at that moment.
                var itemInfo = ((Global)IoC.Get<IGlobal>()).SystemConfig["CTP信息"].Items.Find(x => x.Key == parameter.ToString());
                string val = value.ToString();
                if (itemInfo.HasItem(val))
                {
                    return itemInfo[val].Name;
                }
            }
            return null;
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
