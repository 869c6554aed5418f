/*
 * Keeps the list of day-trade (T0) instruments by merging system configuration entries with the
 * user's overrides, caches the merged list in a static field, and answers membership checks
 * against it. The cache is built lazily on the first read of T0Stocks. Saving writes back two
 * things: system entries the user dropped, as flagged records, and every chosen entry. It then
 * replaces the cache with the saved list and publishes a ConfigChangedMessage for the same config
 * path.
 */
using QUABERIX.Common.Models;
using System.Collections.Generic;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Linq;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 当日T日交易标的服务
    /// </summary>
    public static class DayTradeT0StocksService
    {
        #region Fields
        /// <summary>
        /// 当日T日交易标的代码列表
        /// </summary>
        private static List<QuoteSnapshot> t0Stocks = null;
        /// <summary>
        /// Resolved once, when the class is first touched; both the system and the user config
        /// trees are read through it.
        /// </summary>
        private static Global global = (Global)IoC.Get<IGlobal>();
        private static readonly object locker = new object();
        #endregion

        /// <summary>
        /// Lazy accessor over the t0Stocks cache, where null means not yet loaded. The null check
        /// is repeated inside the lock so that two threads racing on the first read run
        /// InitT0Stocks once; later reads skip the lock entirely.
        /// </summary>
        private static List<QuoteSnapshot> T0Stocks
        {
            get
            {
                if (t0Stocks == null)
                {
                    lock (locker)
                    {
                        if (t0Stocks == null)
                        {
                            InitT0Stocks();
                        }
                    }
                }
                return t0Stocks;
            }
        }
        /// <summary>
        /// 获取当日T日交易标的列表
        /// </summary>
        /// <returns></returns>
        public static System.Collections.ObjectModel.ObservableCollection<QuoteSnapshot> GetDayTradeT0Stocks()
        {
            // Builds fresh snapshots holding only code, market and name, so edits to the returned
            // collection or its items do not reach the cache.
            System.Collections.ObjectModel.ObservableCollection<QuoteSnapshot> quotes = new System.Collections.ObjectModel.ObservableCollection<QuoteSnapshot>();
            foreach (var stock in T0Stocks)
            {
                var quoteSnapshot = new QuoteSnapshot()
                {
                    ProdCode = stock.ProdCode,
                    MarketCode = stock.MarketCode,
                    Name = stock.Name,
                };
                quotes.Add(quoteSnapshot);
            }

            return quotes;
        }


        /// <summary>
        /// 保存当日T日交易标的列表
        /// </summary>
        /// <param name="stocks"></param>
        public static void SaveDayTradeT0Stocks(List<QuoteSnapshot> stocks)
        {
            // Walks the user config one path segment at a time, first through the UserConfig
            // indexer and then through each child's indexer, ending at the DayTradeT0Stocks node.
            ConfigItem item = null;
            string configName = "SystemSetting/DayTradeT0Stocks";
            string[] configNames = configName.Split('/');
            for (int i = 0; i < configNames.Length; i++)
            {
                if (item == null)
                {
                    item = global.UserConfig[configNames[i]];
                }
                else
                {
                    item = item[configNames[i]];
                }
            }

            // The node is rebuilt from scratch: cleared, then refilled with removal markers
            // followed by the full chosen list.
            item.Items.Clear();
            //先保存系统设置
            foreach (ConfigItem child in global.SystemConfig.GetItem("SystemSetting/DayTradeT0Stocks").Items)
            {
                // A system entry absent from the new list is stored with flag true so InitT0Stocks
                // knows to drop it. For example, system A,B and a saved list A,C yield user
                // entries B(true), A(false), C(false).
                var systemStock = CreateQuoteSnapshot(child);
                if (stocks.FirstOrDefault(s => s.ProdCode == systemStock.ProdCode && s.MarketCode ==systemStock.MarketCode) == null)//删除了的系统标的打上标记保存
                {
                    item.Items.Add(ChangeToConfigItem(systemStock,true));
                }
            }

            // Every chosen entry, including one that also exists in system config, is stored with
            // flag false.
            foreach (QuoteSnapshot quoteSnapshot in stocks)
            {
                item.Items.Add(ChangeToConfigItem(quoteSnapshot));
            }
            // The cache now refers to the caller's list itself, so later changes to that list show
            // up in membership checks.
            t0Stocks = stocks; //更新至缓存
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ConfigChangedMessage>>().Publish(new ConfigChangedMessage { ConfigName = "SystemSetting/DayTradeT0Stocks" });
        }

        /// <summary>
        /// 判断当前标的是否是T0当日交易标的
        /// </summary>
        /// <param name="quoteCode"></param>
        /// <returns></returns>
        public static bool IsDayTradeT0Stock(this QuoteCode quoteCode)
        {
            // A null code counts as not in the list instead of throwing.
            if (quoteCode == null)
            {
                return false;
            }
            var item = T0Stocks.FirstOrDefault(s => s.ProdCode ==quoteCode.ProdCode && s.MarketCode ==quoteCode.MarketCode);

            return item != null;
        }
        /// <summary>
        /// 判断当前标的是否是T0当日交易标的
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        public static bool IsDayTradeT0Stock(string stockCode, string exchangeType)
        {
            // Matches on product code and on the exchange type converted from each entry's market
            // code, so every entry with the same code is considered.
            return T0Stocks.Any(s => s.ProdCode == stockCode && exchangeType == MarketExchangeTypeHelper.MarketCodeToExchangeType(s.MarketCode));
        }

        #region 辅助方法
        /// <summary>
        /// 初始化当日交易T0标的
        /// </summary>
        private static void InitT0Stocks()
        {
            // Starts from every system entry. This local list shadows the static field, which only
            // receives the finished, merged list.
            var t0Stocks = new List<QuoteSnapshot>();
            //先加载系统配置的标的
            foreach (ConfigItem child in global.SystemConfig.GetItem("SystemSetting/DayTradeT0Stocks").Items)
            {
                var quoteCode = CreateQuoteSnapshot(child);
                t0Stocks.Add(quoteCode);
            }

            // User entries are optional; without this node the system list stands as loaded.
            var t0StockItem = global.UserConfig.GetItem("SystemSetting/DayTradeT0Stocks");
            //当日交易标的列表配置在系统配置下
            if (t0StockItem != null)
            {
                foreach (ConfigItem userStock in t0StockItem.Items)
                {
                    var quoteCode = CreateQuoteSnapshot(userStock);
                    // Matched on code and market. An unmatched user entry is added. A matched one
                    // with flag true removes the system entry, while a matched one without the
                    // flag (a missing flag reads as false) leaves it alone. With the saved example
                    // above, B is removed, A kept and C added.
                    var stock = t0Stocks.FirstOrDefault(s => s.ProdCode == quoteCode.ProdCode && s.MarketCode ==quoteCode.MarketCode);
                    if (stock == null)
                    {
                        t0Stocks.Add(quoteCode);
                    }
                    else if (ObjectHelper.CastTo(userStock.GetAttribute("flag"), false))//如果是删除了的系统标的 直接删除
                    {
                        t0Stocks.Remove(stock);
                    }  
                }
            }
            DayTradeT0StocksService.t0Stocks = t0Stocks;
        }


        /// <summary>
        /// 创建one行情对象
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static QuoteSnapshot CreateQuoteSnapshot(ConfigItem item)
        {
            // Code and market come from attributes, while the name comes from the item's Name.
            return new QuoteSnapshot
            {
                ProdCode = item.GetAttribute("code"),
                MarketCode = item.GetAttribute("market"),
                Name = item.Name,
            };
        }

        /// <summary>
        /// 标的行情转换为配置项对象
        /// </summary>
        /// <param name="quoteSnapshot"></param>
        /// <returns></returns>
        private static ConfigItem ChangeToConfigItem(QuoteSnapshot quoteSnapshot,bool flag=false)
        {
            // Writes code, market, name and the removal flag as string attributes; the flag is
            // Boolean text that InitT0Stocks reads back through ObjectHelper.CastTo.
            var item = new ConfigItem();
            item.SetAttribute("code", quoteSnapshot.ProdCode);
            item.SetAttribute("market", quoteSnapshot.MarketCode);
            item.SetAttribute("name", quoteSnapshot.Name);
            item.SetAttribute("flag", flag.ToString());
            return item;
        }
        #endregion
    }
}
