/*
 * Resolves codes to display names from the "Dictionary" section of the system config, or from its
 * "CTPDictionary" counterpart. A dictionary is found either by its numeric id, compared as text
 * against an entry's Value, or by its Key. Codes inside that dictionary are then matched by key,
 * or by name in GetDictionaryItem. The config comes from the Global resolved once in the static
 * constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 系统字典帮助类
    /// </summary>
    public static class SystemDictionaryHelper
    {
        static Global Global = null;
        static SystemDictionaryHelper()
        {
            Global = (Global)IoC.Get<IGlobal>();
        }
        /// <summary>
        /// 获取系统字典项名称
        /// </summary>
        public static string GetDictionaryItemName<T>(int dictValue, T itemKey)
        {
            // A null code yields null and a '\0' code yields an empty string. A code missing from
            // the dictionary, or a missing dictionary, yields the code's own text; for example, an
            // unlisted char 'Z' returns "Z".
            if (itemKey == null)
            {
                return null;
            }
            var key = itemKey.ToString();
            if (key == ('\0').ToString())
            {
                return string.Empty;
            }
            var cItem = Global.SystemConfig["Dictionary"].Items.FirstOrDefault(x => x.Value == dictValue.ToString());
            if (cItem != null && cItem.HasItem(key))
            {
                return cItem[key].Name;
            }
            return key;
        }

        /// <summary>
        /// 获取系统字典项名称
        /// </summary>
        public static string GetDictionaryItemName<T>(string dictKey, T itemKey, bool isCTP = false)
        {
            if (itemKey == null)
            {
                return null;
            }
            var key = itemKey.ToString();
            if (key == ('\0').ToString())
            {
                return string.Empty;
            }
            // isCTP only switches the config section; the null, '\0' and fallback rules are the
            // same as in the numeric overload.
            var cItem = (isCTP ? Global.SystemConfig["CTPDictionary"] : Global.SystemConfig["Dictionary"])
                .Items.FirstOrDefault(x => x.Key == dictKey);
            if (cItem != null && cItem.HasItem(key))
            {
                return cItem[key].Name;
            }
            return key;
        }
        /// <summary>
        /// 获取系统字典值集合
        /// </summary>
        public static List<ConfigItem> GetDictionaryItems(int dictValue)
        {
            // Returns null when no dictionary has this id.
            return Global.SystemConfig["Dictionary"].Items.FirstOrDefault(x => x.Value == dictValue.ToString())?.Items;
        }

        /// <summary>
        /// 获取系统字典值集合
        /// </summary>
        public static List<ConfigItem> GetDictionaryItems(string dictKey, bool isCTP = false)
        {
            return (isCTP ? Global.SystemConfig["CTPDictionary"] : Global.SystemConfig["Dictionary"])
                .Items.FirstOrDefault(x => x.Key == dictKey)?.Items;
        }

        /// <summary>
        /// 获取系统字典项
        /// </summary>
        public static ConfigItem GetDictionaryItem(int dictValue, string name)
        {
            // Returns the first entry whose Name matches, or null when either the dictionary or
            // the name is absent.
            var cItem = Global.SystemConfig["Dictionary"].Items.FirstOrDefault(x => x.Value == dictValue.ToString());
            if (cItem == null)
            {
                return null;
            }
            return cItem.Items.FirstOrDefault(x => x.Name == name);
        }
    }
}
