using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    /// <summary>
    /// 系统字典转换：参数为字典号（按字典的 Value 找）或字典名（按 Key 找），值为字典项的键，得到字典项名称；
    /// 找不到时返回原值
    /// </summary>
    public class DictionaryConverter : InstanceMarkupExtension<DictionaryConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return value;
            }
            string key = value.ToString();
            string dict = parameter.ToString();
            var items = ((Global)IoC.Get<IGlobal>()).SystemConfig["Dictionary"].Items;
            var itemInfo = parameter is int ? items.FirstOrDefault(x => x.Value == dict) : items.FirstOrDefault(x => x.Key == dict);
            if (itemInfo != null && itemInfo.HasItem(key))
            {
                return itemInfo[key].Name;
            }
            return key;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
