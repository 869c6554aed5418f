using System.Collections.Generic;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 标的挂单策略触发信息
    /// </summary>
    public class GrabLimitUpTriggeredInfo
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType { get; set; }

        /// <summary>
        /// 触发时间
        /// </summary>
        public string TriggerTime { get; set; }

        /// <summary>
        /// 委托号
        /// </summary>
        public List<string> EntrustNos { get; set; }
    }
}
