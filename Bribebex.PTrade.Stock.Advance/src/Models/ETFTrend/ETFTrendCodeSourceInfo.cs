/*
 * Groups one ETF's details with its component securities. The components are keyed by
 * ETFTrendCodeKey, so a fresh key with the same code and exchange finds the stored entry.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// ETF指数趋势线监控代码集合对象
    /// </summary>
    public class ETFTrendCodeSourceInfo
    {
        /// <summary>
        /// ETF指数趋势线监控ETF代码
        /// </summary>
        public ETFTrendETFCodeInfo ETFCodeInfo { get; set; }

        /// <summary>
        /// ETF指数趋势线监控组成ETF代码列表
        /// </summary>
        public Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo> ETFComponentCodesDictionary { get; set; }

        /// <summary>
        /// Both members are created up front, so callers can add entries without null checks.
        /// </summary>
        public ETFTrendCodeSourceInfo()
        {
            ETFCodeInfo = new ETFTrendETFCodeInfo();
            ETFComponentCodesDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo>();
        }
    }
}
