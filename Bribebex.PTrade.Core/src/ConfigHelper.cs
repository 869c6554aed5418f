/*
 * Reads and writes settings in a layered configuration held by the IGlobal service. Lookups try
 * the account or the user layer, picked by the flag, and then fall back to the system layer.
 * Writes go only to the account or user layer. The overloads that take a separate key join it as
 * path/key and delegate to the single-path form.
 */
using System.Collections.Generic;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public static class ConfigHelper
    {
        /// <summary>
        /// Resolved once, in the static constructor, on first use of the class, so later changes to
        /// the IoC registration are not seen here.
        /// </summary>
        private static IGlobal global;

        static ConfigHelper()
        {
            global = IoC.Get<IGlobal>();
        }

        /// <summary>
        /// flag true reads the account layer, false the user layer; the other of the two is never
        /// consulted. A miss there and in the system layer returns value unchanged, so value acts
        /// as the default.
        /// </summary>
        public static T Read<T>(string path, T value, bool flag = false)
        {
            ConfigItem configItem;
            if (flag)
            {
                configItem = global.AccountConfig.GetItem(path);
            }
            else
            {
                configItem = global.UserConfig.GetItem(path);
            }

            if (configItem == null)
            {
                configItem = global.SystemConfig.GetItem(path);
            }

            if (configItem == null)
            {
                return value;
            }
            else
            {
                return configItem.Value.CastTo<T>();
            }
        }

        public static T Read<T>(string path, bool flag = false)
        {
            return Read<T>(path, default(T), flag);
        }

        public static T Read<T>(string path, string key, T value, bool flag = false)
        {
            return Read<T>(string.Format("{0}/{1}", path, key), value, flag);
        }

        public static T Read<T>(string path, string key, bool flag = false)
        {
            return Read<T>(path, key, default(T), flag);
        }

        /// <summary>
        /// Same layer lookup as Read&lt;T&gt;, but returns the item's children. When no layer has
        /// the item it returns a new empty list rather than null.
        /// </summary>
        public static List<ConfigItem> Read(string path, string key, bool flag = false)
        {
            path = string.Format("{0}/{1}", path, key);
            ConfigItem configItem;
            if (flag)
            {
                configItem = global.AccountConfig.GetItem(path);
            }
            else
            {
                configItem = global.UserConfig.GetItem(path);
            }

            if (configItem == null)
            {
                configItem = global.SystemConfig.GetItem(path);
            }

            if (configItem == null)
            {
                return new List<ConfigItem>();
            }
            else
            {
                return configItem.Items;
            }
        }

        /// <summary>
        /// A ConfigItem is stored whole with SetConfigItem, and any other value goes through
        /// SetItem. The system layer is never written, so it only supplies fallbacks for Read.
        /// </summary>
        public static void Save(string path, object value, bool flag = false)
        {
            ConfigItem item;
            if ((item = value as ConfigItem) != null)
            {
                if (flag)
                {
                    global.AccountConfig.SetConfigItem(path, item);
                }
                else
                {
                    global.UserConfig.SetConfigItem(path, item);
                }
            }
            else
            {
                if (flag)
                {
                    global.AccountConfig.SetItem(path, value);

                }
                else
                {
                    global.UserConfig.SetItem(path, value);
                }
            }
        }

        /// <summary>
        /// A List&lt;ConfigItem&gt; is wrapped in a new item whose Key is the bare key. Anything
        /// else goes to the single-path Save. For path "Trade" and key "Cols", both cases write to
        /// "Trade/Cols".
        /// </summary>
        public static void Save(string path, string key, object value, bool flag = false)
        {
            path = string.Format("{0}/{1}", path, key);
            List<ConfigItem> items;
            if ((items = value as List<ConfigItem>) != null)
            {
                ConfigItem item = new ConfigItem
                {
                    Key = key,
                    Items = items
                };
                if (flag)
                {
                    global.AccountConfig.SetConfigItem(path, item);
                }
                else
                {
                    global.UserConfig.SetConfigItem(path, item);
                }
            }
            else
            {
                ConfigHelper.Save(path, value, flag);
            }
        }
    }
}
