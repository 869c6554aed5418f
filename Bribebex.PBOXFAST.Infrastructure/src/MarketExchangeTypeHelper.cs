/*
 * Translates between market codes, exchange types and numeric market types using the market-code
 * table from the system configuration, and resolves stock names and quote codes through the quote
 * adapter. The static constructor loads that table and a second table of outside market codes
 * once, on first use of the class. Every method then reads these shared lists in configuration
 * order, so the first matching entry wins. Name lookups return empty text in quote offline mode or
 * when no snapshot name exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using QUABERIX.Common.Config;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Adapter.Information;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public static class MarketExchangeTypeHelper
    {
        /// <summary>
        /// The ETF stock type that 018's limit-up monitor compares with MarketCodeToStockType (a
        /// compare-only token: no file gives the code, so every stock takes the 100 lot limit).
        /// </summary>
        public const string StockTypeETF = "{MarketExchangeTypeHelper:StockTypeETF}";

        #region [Private Fileds]

        private static List<ConfigItem> _marketCodeItems = null;
        private static List<ConfigItem> _outsideMarketCodeItems = null;

        private static bool _isQuoteOfflineMode = false;

        #endregion [Private Fileds]

        #region [Constructor]

        static MarketExchangeTypeHelper()
        {
            // The cast requires the registered IGlobal to be a Global. The lists are never
            // reloaded here, so configuration changes made after first use are not seen by this
            // class.
            var context = (Global)IoC.Get<IGlobal>();
            _isQuoteOfflineMode = context.IsQuoteOfflineMode();
            _marketCodeItems = context.SystemConfig[lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8808)].Items;
            _outsideMarketCodeItems = context.SystemConfig[lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8856)].Items;
        }

        #endregion [Constructor]

        #region [Methods]

        /// <summary>
        /// 将MarketCode转换为ExchangeType
        /// </summary>
        /// <returns>上SH，深SZ，北bj</returns>
        public static string MarketCodeToExchangeType(this string marketCode)
        {
            // Matching is by prefix rather than equality, so the earliest configured key that
            // begins the code wins; a code matching no key is returned unchanged.
            string result = marketCode;
            foreach (var item in _marketCodeItems)
            {
                if (marketCode.StartsWith(item.Key))
                {
                    result = item.Value;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 将ExchangeType转换为MarketCodes
        /// </summary>
        /// <param name="exchangeType">上、深</param>
        public static List<string> ExchangeTypeToMarketCodes(this string exchangeType)
        {
            List<string> results = new List<string>();
            foreach (var item in _marketCodeItems)
            {
                // A null exchangeType matches every entry, giving all configured market codes,
                // while an exchange with no entry yields an empty list.
                if (item.Value == exchangeType || exchangeType == null)
                {
                    results.Add(item.Key);
                }
            }

            return results;
        }

        /// <summary>
        /// 将交易所类型转换为交易所代码,仅返回第一个匹配项
        /// </summary>
        public static string ExchangeTypeToMarketCode(this string exchangeType)
        {
            var codes = ExchangeTypeToMarketCodes(exchangeType);
            // Falls back to the input when nothing matches, so a null input returns the first
            // configured key, or null when the table is empty.
            return codes.FirstOrDefault() ?? exchangeType;
        }

        /// <summary> 
        /// 将CTP交易所类型转换为交易所代码集合
        /// </summary>
        public static List<string> CTPExchangeTypeToMarketCode(string exchangeType = null)
        {
            List<string> results = new List<string>();
            foreach (var item in _marketCodeItems)
            {
                // Compares the item's QBiW2L5BQx(8918) attribute instead of its Value; a null
                // argument again selects every key.
                if (item.GetAttribute(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8918)) == exchangeType || exchangeType == null)
                {
                    results.Add(item.Key);
                }
            }
            return results;
        }

        public static List<string> ExchangeTypeToMarketCodeByCodeType(string exchangeType, string codeType)
        {
            List<string> results = new List<string>();
            foreach (var item in _marketCodeItems)
            {
                if (item.Value == exchangeType || exchangeType == null)
                {
                    // Only the exchange side has a null wildcard; codeType is always compared
                    // exactly, so a null codeType keeps only entries whose attribute equals null.
                    if (item.GetAttribute(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8936)) == codeType)
                    {
                        results.Add(item.Key);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// 获取市场键盘对应集合
        /// </summary>
        public static List<string> GetKeyboardMarketCodes(string exchangeType = null)
        {
            List<string> results = new List<string>();
            foreach (var item in _marketCodeItems)
            {
                // Every configured key is offered except the two given by QBiW2L5BQx(8956) and
                // QBiW2L5BQx(8976), in configuration order.
                if (item.Key != lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8956) && item.Key != lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8976))
                    results.Add(item.Key);
            }
            return results;
        }

        /// <summary>
        /// 获取市场键盘对应集合(篮子合约审核可选取特定市场的合约)
        /// </summary>
        public static List<string> BasketGetKeyboardMarketCodes(string filterType)
        {
            List<string> filterTypes = new List<string>();
            // Without the QBiW2L5BQx(8996) text, the whole argument is one filter. Otherwise it is
            // split on ';', and each piece becomes a filter, including an empty piece left by a
            // trailing ';'.
            if (!filterType.Contains(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8996)))
                filterTypes.Add(filterType);
            else
                for (int i = 0; i < filterType.Split(';').Count(); i++)
                    filterTypes.Add(filterType.Split(';')[i].ToString());

            List<string> results = new List<string>();
            // The filter includes: results keep configuration order and hold only listed keys, so
            // a filter naming no configured key gives an empty list.
            foreach (var item in _marketCodeItems)
                if (filterTypes.Contains(item.Key))
                    results.Add(item.Key);

            return results;
        }

        /// <summary>
        /// 获取市场键盘在外场对应集合
        /// </summary>
        public static List<string> GetKeyboardMarketOutsideCodes(string outFilterType = "")
        {
            List<string> outFilterTypes = new List<string>();

            if (!string.IsNullOrEmpty(outFilterType))
            {
                if (!outFilterType.Contains(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8996)))
                    outFilterTypes.Add(outFilterType);
                else
                    for (int i = 0; i < outFilterType.Split(';').Count(); i++)
                        outFilterTypes.Add(outFilterType.Split(';')[i].ToString());
            }


            List<string> results = new List<string>();
            foreach (var item in _outsideMarketCodeItems)
            {
                // Unlike the basket version, this filter excludes: with no filter every outside
                // key is returned, otherwise only keys not listed are kept.
                if (outFilterTypes.Count == 0)
                {
                    results.Add(item.Key);
                }
                else if (!outFilterTypes.Contains(item.Key))
                {
                    results.Add(item.Key);
                }
            }
            return results;
        }

        /// <summary>
        /// 根据市场代码获取股票类型
        /// </summary>
        public static string MarketCodeToStockType(string marketCode)
        {
            string stockType = null;
            // Any exception during the lookup or the attribute read makes the result
            // QBiW2L5BQx(3482) instead of propagating.
            try
            {
                stockType = _marketCodeItems.FirstOrDefault(o => o.Key == marketCode).GetAttribute(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8704));
            }
            catch
            {
                stockType = lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(3482);
            }
            return stockType;
        }

        /// <summary>
        /// 根据股票代码和交易所类型返回QuoteCode
        /// </summary>
        public static QuoteCode StockInfoToQuoteCode(string stockCode, string exchangeType)
        {
            var marketCode = string.Empty;

            // Only the first key whose Value equals exchangeType is tried, and an exchange with no
            // entry returns null before the quote adapter is called.
            foreach (var item in _marketCodeItems)
            {
                if (item.Value == exchangeType)
                {
                    marketCode = item.Key;
                    break;
                }
            }

            if (string.IsNullOrEmpty(marketCode))
            {
                return null;
            }

            QuoteSnapshot quoteSnapShot = null;
            try
            {
                // Snapshot errors are logged and treated as no snapshot, so the method returns
                // null rather than throwing.
                quoteSnapShot = QuaberixContext.QuoteAdapter.GetSnapshot(stockCode, marketCode);
            }
            catch(System.Exception ex)
            {
                LogHelper.LogException(ex);
            }

            if (quoteSnapShot != null)
            {
                // The market code comes from the snapshot, which may differ from the key looked up
                // above.
                return new QuoteCode(stockCode, quoteSnapShot.MarketCode);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 合约转换
        /// </summary>
        public static EmbedStockInfo QuoteCodeToEmbedStockInfo(QuoteCode quoteCode)
        {
            EmbedStockInfo result = null;
            // Matches the quote code's market exactly against keys, and an unknown market returns
            // null. MarketType is Convert.ToInt32 of the QBiW2L5BQx(9002) attribute, which throws
            // on non-numeric text.
            var mapItem = _marketCodeItems.Find(r => r.Key == quoteCode.MarketCode);
            if (mapItem != null)
            {
                result = new EmbedStockInfo()
                {
                    StockCode = quoteCode.ProdCode,
                    MarketType = System.Convert.ToInt32(mapItem.GetAttribute(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(9002)))
                };
            }

            return result;
        }

        /// <summary>
        /// 合约转换
        /// </summary>
        public static QuoteCode EmbedStockInfoToQuoteCode(EmbedStockInfo stockInfo)
        {
            QuoteCode result = null;
            // Converts each entry's attribute in order until one equals MarketType. When several
            // keys share a number the first wins, so a round trip from a QuoteCode may land on a
            // different key.
            var mapItem = _marketCodeItems.Find(r => System.Convert.ToInt32(r.GetAttribute(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(9002))) == stockInfo.MarketType);
            if (mapItem != null)
            {
                result = new QuoteCode()
                {
                    ProdCode = stockInfo.StockCode,
                    MarketCode = mapItem.Key
                };
            }

            return result;
        }

        /// <summary>
        /// 通过代码获取名称
        /// </summary>
        public static string GetStockName(string stockCode, string exchangeType)
        {
            // Offline mode returns empty text before the quote adapter is touched.
            if (_isQuoteOfflineMode)
                return string.Empty;
            // Uses only the first market code of the exchange and the cached snapshot; the name is
            // trimmed, unlike in the QuoteCode overload below.
            var marketCode = ExchangeTypeToMarketCodes(exchangeType).FirstOrDefault();
            if (string.IsNullOrEmpty(marketCode))
            {
                return string.Empty;
            }

            var snapshot = QuaberixContext.QuoteAdapter.GetSnapshotByCache(stockCode, marketCode);
            if (snapshot != null && !string.IsNullOrEmpty(snapshot.Name))
            {
                return snapshot.Name.Trim();
            }
            else
            {
                return string.Empty;
            }
        }

        public static string GetStockName(QuoteCode quoteCode)
        {
            if (_isQuoteOfflineMode)
                return string.Empty;

            // The null-conditional call means a missing quote adapter also yields an empty name.
            var snapshot = QuaberixContext.QuoteAdapter?.GetSnapshotByCache(quoteCode.ProdCode, quoteCode.MarketCode);
            if (snapshot != null && !string.IsNullOrEmpty(snapshot.Name))
            {
                return snapshot.Name;
            }
            else
            {
                return string.Empty;
            }
        }
        
        #endregion [Methods]
    }
}
