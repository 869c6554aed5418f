/*
 * Groups the state of one basket trade: its processing date and info, its components keyed by code
 * and market, its entrust query results, and its trade parameters.
 */
using System.Collections.Generic;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Basket
{
    public class BasketTradeInfo
    {
        /// <summary>
        /// 日期
        /// </summary>
        public int BasketProcesDate { get; set; }

        /// <summary>
        /// 篮子处理信息
        /// </summary>
        public BasketProcessInfo BasketProcessInfo { get; set; }

        /// <summary>
        /// 篮子成分券下单委托信息
        /// </summary>
        public Dictionary<ComponentCodeKey, BasketComponentInfo> BasketComponentDictionary { get; set; }

        /// <summary>
        /// 篮子成分券下单委托信息
        /// </summary>
        public Dictionary<BasketEntrustKey, EntrustQryResponse> EntrustNoDictionary { get; set; }

        /// <summary>
        /// 参数信息
        /// </summary>
        public BasketTradePramInfo BasketTradePramInfo { get; set; }

        public BasketTradeInfo()
        {
            // Creating every reference property here lets callers fill the dictionaries and
            // parameter fields without null checks.
            BasketProcessInfo = new BasketProcessInfo();
            // ComponentCodeKey keys match by equal code and market, not by instance.
            BasketComponentDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
            EntrustNoDictionary = new Dictionary<BasketEntrustKey, EntrustQryResponse>();
            BasketTradePramInfo = new BasketTradePramInfo();
        }
    }
}
