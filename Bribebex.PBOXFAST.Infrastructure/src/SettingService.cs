/*
 * Static helpers over the application's user and system configuration stores. Read and Save look
 * in the user config first and fall back to the system config, and Save writes only to the user
 * config and announces the change with a ConfigChangedMessage. Built on these are readers for
 * sound paths, order quantity and date ranges. Station readers combine system-defined station
 * groups with user-added ones and find the current choice from a stored name or label. The static
 * members share one IGlobal resolved from the IoC container in the static constructor, so the
 * container must be ready before the class is first touched.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Media;
    using System.IO;
    using Bribebex.WPF.Core;
    using Bribebex.Core;
    using Bribebex.TradeApi;
    using QUABERIX.Core;
    using QUABERIX.Adapter.Quote;
    using QUABERIX.Common.Models;

    public class SettingService
    {
        /// <summary>
        /// Resolved once by the static constructor and used by the readers below.
        /// </summary>
        private static IGlobal _Global;

        static SettingService()
        {
            _Global = Bribebex.WPF.Core.IoC.Get<IGlobal>();
        }

        /// <summary>
        /// A user value overrides the system default for the same path. When neither store has the
        /// path, default(T) comes back (0, false or null); otherwise the stored value is converted
        /// to T by CastTo.
        /// </summary>
        public static T Read<T>(string path)
        {
            ConfigItem configItem = _Global.UserConfig.GetItem(path);
            if (configItem == null)
            {
                configItem = _Global.SystemConfig.GetItem(path);
            }

            if (configItem == null)
            {
                return default(T);
            }
            return configItem.Value.CastTo(default(T));
        }

        /// <summary>
        /// Compares the stored text with value.ToString() and acts only on a change, so saving an
        /// identical value does nothing. The path must exist in one of the two stores, since
        /// configItem.Value is read without a null check. On a change it writes to the user config,
        /// even when the old value came from the system config. It then publishes the path so
        /// subscribers can reload.
        /// </summary>
        public static void Save(string path, object value)
        {
            ConfigItem configItem = _Global.UserConfig.GetItem(path);
            if (configItem == null)
            {
                configItem = _Global.SystemConfig.GetItem(path);
            }
            if (configItem.Value != value.ToString()) //变动了，需要重新加载
            {
                _Global.UserConfig.SetItem(path, value);
                ConfigChangedMessage configMessage = new ConfigChangedMessage
                {
                    ConfigName = path
                };
                Bribebex.WPF.Core.IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ConfigChangedMessage>>().Publish(configMessage);
            }
        }

        /// <summary>
        /// Chooses between a renamed setting's keys by checking only the user config. If the user
        /// still has the old key but not yet the new one, the old value is read. In every other
        /// case the new path is read, with the usual system fallback.
        /// </summary>
        public static T Read<T>(string oldPath, string newPath)
        {
            ConfigItem oldConfig = _Global.UserConfig.GetItem(oldPath);
            ConfigItem newConfig = _Global.UserConfig.GetItem(newPath);
            if (oldConfig != null && newConfig == null)
            {
                return Read<T>(oldPath);
            }
            return Read<T>(newPath);
        }

        public static void LoadEntrustSuccessSound(bool isWithdraw = false)
        {
            // The withdraw flag picks which of two configured sound-file paths is read. Nothing
            // plays when the path is empty or the file is missing. SoundPlayer.Play plays on
            // another thread, so the caller does not wait for the sound.
            string path = isWithdraw ? Read<string>("888.轨迹成功撤单提示音"): Read<string>("888.委托成功提示音");
            if (File.Exists(path) && !string.IsNullOrEmpty(path))
            {
                SoundPlayer p = new SoundPlayer(path);
                p.Play();
            }
        }

        public static void LoadEntrustFailSound(bool isWithdraw = false)
        {
            // Same pattern as the success sound, reading the failure sound paths instead.
            string path = isWithdraw ? Read<string>("888.轨迹失败撤单提示音") : Read<string>("888.委托失败提示音");
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                SoundPlayer p = new SoundPlayer(path);
                p.Play();
            }
        }

        /// <summary>
        /// Works out an order quantity. The account-split flag selects its own key; otherwise bs
        /// '1' selects the buy screen keys and any other char the sell screen keys. The mode read
        /// first chooses direct entry (1), a percentage of enableAmount (2), or, for any other
        /// value, a fixed money amount divided by entrustPrice.
        /// </summary>
        public static int LoadSettingAmount(int enableAmount, double entrustPrice, char bs)
        {
            int buyAmount = 0;
            bool enableAccountSplit = Read<bool>("888.是否启用账户拆单");
            int countType = Read<int>(enableAccountSplit ? "888.账户拆单设置":
                bs == '1' ? "系统.快速委托设置.买入交易界面.买入方式" : "系统.快速委托设置.卖出交易界面.卖出方式");
            //计算数量
            if (countType == 1) //直接输入 
            {
                // Direct entry returns the configured share count as it is, with no rounding to
                // 100.
                buyAmount = Read<int>(enableAccountSplit ? "888.账户拆单设置" : 
                    bs == '1' ? "系统.快速委托设置.买入交易界面.股数" : "系统.快速委托设置.卖出交易界面.股数");
            }
            else if (countType == 2) //可买百分比
            {
                double amountPercent = Read<double>(enableAccountSplit ? "888.账户拆单设置" : 
                    bs == '1' ? "系统.快速委托设置.买入交易界面.百分比" : "系统.快速委托设置.卖出交易界面.百分比");
                // Rounds down to a multiple of 100. For example, enableAmount 2550 at 50% gives
                // 1275; divided by 100 that is 12.75, floored to 12, so the result is 1200.
                buyAmount = ((int)Math.Floor(enableAmount * amountPercent / 100.0 / 100) ) * 100;
            }
            else //按照固定金额
            {
                double amountFix = Read<double>(enableAccountSplit ? "888.账户拆单设置" : 
                    bs == '1' ? "系统.快速委托设置.买入交易界面.金额" : "系统.快速委托设置.卖出交易界面.金额");
                // Floors amountFix / entrustPrice, then integer division drops the odd lot. For
                // example, 10000 at price 7.3 gives 1369.86, floored to 1369; 1369 / 100 is 13, so
                // the result is 1300.
                buyAmount = ((int)Math.Floor(amountFix / entrustPrice) / 100) * 100;
            }

            return buyAmount;

        }

        /// <summary>
        /// Returns the previous close from the quote adapter's snapshot for the code and market, or
        /// 0 when no snapshot comes back. Unlike the rest of the class, it needs an instance.
        /// </summary>
        public decimal GetPriceCloseByStockCode(string stockCode, string marketCode)
        {
            decimal price = new decimal();
            IQuoteBase quote = QuaberixContext.QuoteAdapter;
            var snapshot = quote.GetSnapshot(stockCode, marketCode, null, null);
            if (snapshot != null)
            {
                price = snapshot.PreClose;
            }
            return price;
        }

        public static DateTime GetStartDate()
        {
            // The range ends at GetEndDate and starts the configured number of days earlier. For
            // example, an interval of 5 with the end on a Wednesday starts on the previous Friday.
            DateTime nowDate = GetEndDate();
            int inteval = Read<int>("888.开始时日期间隔");
            return nowDate.AddDays(-inteval);
        }

        public static DateTime GetEndDate()
        {
            DateTime startDate = DateTime.Now;
            string value = Read<string>("888.结束日期选择");
            // The stored text must be an EndDateMode member name, since Enum.Parse throws on null
            // or unknown text. Only LastWorkingDay moves the end away from now.
            if ((EndDateMode)Enum.Parse(typeof(EndDateMode), value) == EndDateMode.LastWorkingDay)
            {
                startDate = GetLastWorkingDay();
            }
            return startDate;
        }

        /// <summary>
        /// Steps back over the weekend only and keeps the current time of day. Monday gives the
        /// previous Friday (-3) and Sunday gives Friday (-2). Any other day, Saturday included,
        /// gives the day before.
        /// </summary>
        private static DateTime GetLastWorkingDay()
        {
            DayOfWeek wek = DateTime.Now.DayOfWeek;
            if (wek == DayOfWeek.Monday)
            {
                return DateTime.Now.AddDays(-3);
            }
            else if (wek == DayOfWeek.Sunday)
            {
                return DateTime.Now.AddDays(-2);
            }
            return DateTime.Now.AddDays(-1);
        }

        /// <summary>
        /// Starts from the group list in the system section. For each user group whose label
        /// attribute matches a system group, the user group's child stations are appended to that
        /// system group's Items in place. User groups with no matching label are left out, and the
        /// result is the group list, not a flat list of stations.
        /// </summary>
        public static IEnumerable<ConfigItem> ReadTradeStations()
        {            
            ConfigItem _Station = Config.Open("系统.主界面及交易设置")["普通交易分组配置"];
            ConfigItem sourceConfig = _Global.UserConfig.GetItem("普通交易分组配置");
            if (sourceConfig != null)
            {
                _Station.Items.ForEach(a =>
                {
                    sourceConfig.Items.ForEach(b =>
                    {
                        if (a.GetAttribute("标签") == b.GetAttribute("标签"))
                        {
                            a.Items.AddRange(b.Items);
                        }
                    });
                });
            }
            return _Station.Items;
        }

        /// <summary>
        /// Searches the current group's stations by Name for the stored current station. When
        /// nothing is stored or nothing matches, it falls back to the first station, and First
        /// throws if the group is empty.
        /// </summary>
        public static ConfigItem ReadCurrentTradeStation()
        {
            var stations = ReadCurrentTradeGroup().Items;
            ConfigItem defaultTradeStation = _Global.UserConfig.GetItem("交易分站配置.当前交易分站");
            if (defaultTradeStation != null)
            {
                var currentStation = stations.FirstOrDefault(s => s.Name == defaultTradeStation.Value);
                if (currentStation != null) return currentStation;
            }
            return stations.First();
        }

        /// <summary>
        /// The station of the current trade group at an "ip:port" address (the shell's status bar
        /// shows the one that T2 is connected to).
        /// </summary>
        public static ConfigItem ReadCurrentTradeStation(string address)
        {
            // The match is on the exact "ip:port" text built from the two attributes; Find returns
            // null when no station matches.
            return ReadCurrentTradeGroup().Items.Find(item => $"{item.GetAttribute("ip")}:{item.GetAttribute("port")}" == address);
        }

        /// <summary>
        /// Same lookup one level up: groups are matched by their label attribute against the stored
        /// current group, with the first group as the fallback.
        /// </summary>
        public static ConfigItem ReadCurrentTradeGroup()
        {
            var stations = ReadTradeStations();
            ConfigItem defaultTradeStation = _Global.UserConfig.GetItem("交易分站配置.当前交易组");
            if (defaultTradeStation != null)
            {
                var currentStation = stations.FirstOrDefault(s => s.GetAttribute("标签") == defaultTradeStation.Value);
                if (currentStation != null) return currentStation;
            }
            return stations.First();
        }

        /// <summary>
        /// System servers come first, then user-added ones. Concat is lazy, so the user list is
        /// read only when the result is enumerated.
        /// </summary>
        public static IEnumerable<ConfigItem> ReadFutureStations()
        {
            ConfigItem _Station = _Global.SystemConfig.GetItem("141.期货开户服务器");
            ConfigItem sourceConfig = _Global.UserConfig.GetItem("141.期货开户服务器");
            if (sourceConfig != null) return _Station.Items.Concat(sourceConfig.Items);
            return _Station.Items;
        }

        /// <summary>
        /// Returns null for an empty list. Unlike the trade readers, a stored selection that
        /// matches no server also gives null rather than the first server; the first is taken only
        /// when nothing is stored.
        /// </summary>
        public static ConfigItem ReadCurrentFutureStation()
        {
            var stations = ReadFutureStations();
            if (stations.Count()==0)
            {
                return null;
            }
            ConfigItem defaultFutureStation = _Global.UserConfig.GetItem("交易分站配置.当前期货分站");
            if (defaultFutureStation != null)
            {
                return stations.FirstOrDefault(s => s.Name == defaultFutureStation.Value);
            }
            return stations.First();
        }

        /// <summary>
        /// Same label-based merge as ReadTradeStations, for a separate group section and user key.
        /// </summary>
        public static IEnumerable<ConfigItem> ReadSwapStations()
        {            
            ConfigItem _Station = Config.Open("系统.主界面及交易设置")["现货交易分组设置"];
            ConfigItem sourceConfig = _Global.UserConfig.GetItem("现货交易分组设置");
            if (sourceConfig != null)
            {
                _Station.Items.ForEach(a =>
                {
                    sourceConfig.Items.ForEach(b =>
                    {
                        if (a.GetAttribute("标签") == b.GetAttribute("标签"))
                        {
                            a.Items.AddRange(b.Items);
                        }
                    });
                });
            }
            return _Station.Items;
        }

        /// <summary>
        /// Label match as in ReadCurrentTradeGroup, but FirstOrDefault makes an empty list return
        /// null instead of throwing.
        /// </summary>
        public static ConfigItem ReadCurrentSwapGroup()
        {
            var stations = ReadSwapStations();
            ConfigItem defaultTradeStation = _Global.UserConfig.GetItem("交易分站配置.当前现货交易组");
            if (defaultTradeStation != null)
            {
                var currentStation = stations.FirstOrDefault(s => s.GetAttribute("标签") == defaultTradeStation.Value);
                if (currentStation != null) return currentStation;
            }
            return stations.FirstOrDefault();
        }

        /// <summary>
        /// isLevel2 picks which station list is read. The same config name is used in both stores,
        /// with system stations listed before user ones.
        /// </summary>
        public static IEnumerable<ConfigItem> ReadMarketStations(Boolean isLevel2 = false)
        {
            var configName = isLevel2 ? "157.行情Level2分站配置" : "150.行情分站配置";
            ConfigItem _Station = _Global.SystemConfig.GetItem(configName);
            ConfigItem sourceConfig = _Global.UserConfig.GetItem(configName);
            if (sourceConfig != null) return _Station.Items.Concat(sourceConfig.Items);
            return _Station.Items;
        }

        /// <summary>
        /// A stored name that matches nothing returns null. With nothing stored, the first station
        /// is returned, and an empty list then throws.
        /// </summary>
        public static ConfigItem ReadCurrentMarketStation(Boolean isLevel2 = false)
        {
            var stations = ReadMarketStations(isLevel2);
            var configItem = isLevel2 ? "交易分站配置.当前行情Level2分站" : "交易分站配置.当前行情分站";
            ConfigItem defaultMarketStation = _Global.UserConfig.GetItem(configItem);
            if (defaultMarketStation != null)
            {
                return stations.FirstOrDefault(s => s.Name == defaultMarketStation.Value);
            }
            return stations.First();
        }

        /// <summary>
        /// 是否启用Level2
        /// </summary>
        public static bool IsEnableLevel2()
        {
            // Overload for callers that do not need the config item; the item is discarded.
            ConfigItem level2Config;
            return IsEnableLevel2(out level2Config);
        }

        /// <summary>
        /// 是否启用Level2
        /// </summary>
        public static bool IsEnableLevel2(out ConfigItem level2Config)
        {
            // Level2 counts as enabled only when the system config defines the Level2 station list
            // and the user's Level2 config has a true state attribute. A missing user config gives
            // false with a null out value. When the system config has the list, the out value is
            // the user config item even if its state is false.
            var isSupportMarketLevel2 = _Global.SystemConfig.HasItem("157.行情Level2分站配置");
            if (isSupportMarketLevel2)
            {
                level2Config = _Global.UserConfig.GetItem("客户端.Level2配置");
                return level2Config?.GetAttribute("Level2开启状态").CastTo(false) ?? false;
            }
            else
            {
                level2Config = null;
                return false;
            }
        }
    }
}
