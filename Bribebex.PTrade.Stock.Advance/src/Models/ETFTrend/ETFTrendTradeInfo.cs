/*
 * Bundles the state of one ETF one-click run: its trade date, its process record, component stock
 * info keyed by code, entrust query results keyed by entrust key, and the trade parameters.
 */
using System.Collections.Generic;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// 一键执行的交易信息
    /// </summary>
    public class ETFTrendTradeInfo
    {
        /// <summary>
        /// ETF交易日期
        /// </summary>
        public int ETFProcesDate { get; set; }

        /// <summary>
        /// ETF执行过程信息
        /// </summary>
        public ETFTrendProcessInfo ProcessInfo { get; set; }

        /// <summary>
        /// 成分股信息集合
        /// </summary>
        public Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo> ComponentCodesDictionary { get; set; }

        /// <summary>
        /// 委托信息
        /// </summary>
        public Dictionary<ETFTrendEntrustKey, EntrustQryResponse> EntrustInfosDictionary { get; set; }

        /// <summary>
        /// 交易参数
        /// </summary>
        public ETFTrendTradePramInfo TradePramInfo { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ETFTrendTradeInfo()
        {
            // Every member object is created up front, so callers can fill the dictionaries and
            // set fields without null checks. The new ProcessInfo's two lists are still null, and
            // ETFProcesDate stays 0 until set.
            this.ProcessInfo = new ETFTrendProcessInfo();
            this.ComponentCodesDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo>();
            this.EntrustInfosDictionary = new Dictionary<ETFTrendEntrustKey, EntrustQryResponse>();
            this.TradePramInfo = new ETFTrendTradePramInfo();
        }
    }
}
