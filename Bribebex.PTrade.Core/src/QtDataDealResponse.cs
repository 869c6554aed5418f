namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Deal record. BusinessBalance is stored as received and is not recomputed from price times
    /// amount.
    /// </summary>
    public class QtDataDealResponse
    {
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }

        /// <summary>
        /// 成交编号
        /// </summary>
        public string BusinessId { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount { get; set; }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice { get; set; }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance { get; set; }

        /// <summary>
        /// 成交时间
        /// </summary>
        public int BusinessTime { get; set; }
    }
}
