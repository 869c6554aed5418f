/*
 * Gathers the state kept for one ETF on one processing date: its monitor lines, processing and
 * trade info, components keyed by string, and entrust query results.
 */
using System.Collections.Generic;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ETFTrendInfo
    {
        /// <summary>
        /// ETF处理日期
        /// </summary>
        public int ETFProcesDate { get; set; }

        /// <summary>
        /// ETF监控线
        /// </summary>
        public List<ETFMonitorInfo> ETFMonitorInfos { get; set; }

        /// <summary>
        /// ETF处理信息
        /// </summary>
        public ETFProcessInfo ETFProcessInfo { get; set; }

        /// <summary>
        /// 成分股信息
        /// </summary>
        public Dictionary<string, ETFComponentInfo> ComponentDictionary { get; set; }

        /// <summary>
        /// 委托信息
        /// </summary>
        public List<EntrustQryResponse> EntrustInfos { get; set; }

        /// <summary>
        /// ETF交易信息
        /// </summary>
        public ETFTradeInfo ETFTradeInfo { get; set; } 

        /// <summary>
        /// Creates every list, dictionary and sub-object up front, so callers can add items or set
        /// fields without null checks; ETFProcesDate stays 0 until it is assigned.
        /// </summary>
        public ETFTrendInfo()
        {
            this.ETFMonitorInfos = new List<ETFMonitorInfo>();
            this.ETFProcessInfo = new ETFProcessInfo();
            // Uses the default string comparer, so component keys are case-sensitive and adding a
            // duplicate key with Add throws.
            this.ComponentDictionary = new Dictionary<string, ETFComponentInfo>();
            this.EntrustInfos = new List<EntrustQryResponse>();
            this.ETFTradeInfo = new ETFTradeInfo();
        }
    }
}
