/*
 * Looks up a display name for a bound value through SystemDictionaryHelper. It passes the
 * converter parameter as a string, the value, and whether the futures user's API type is FutuApi.
 */
using System;
using System.Windows.Data;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Shell.Converters 
{
    /// <summary>
    /// 卖,买
    /// </summary>
    public class FutuDictionaryConverter : InstanceMarkupExtension<FutuDictionaryConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           // A null value or a missing ConverterParameter yields null; ConvertBack throws, so only
           // one-way bindings can use this converter.
           if (value != null && parameter!=null)
            {
            
                    var Q_Type = (((Global)IoC.Get<IGlobal>()).FutuUser.Api.ApiType == ApiType.FutuApi);

                    return SystemDictionaryHelper.GetDictionaryItemName(parameter.ToString(), value, Q_Type);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
