namespace Bribebex.TradeApi
{
    /// <summary>
    /// 算法中子单
    /// </summary>
    public class AlgoSchemeStock
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string ReportCode { get; set; }
        /// <summary>
        /// 交易市场代码
        /// </summary>
        public string MarketNo { get; set; }
        /// <summary>
        /// 买卖方向 买：1 卖：2
        /// </summary>
        public string EntrustDirection { get; set; }
        /// <summary>
        /// 委托价格类型 限价：1 市价：2
        /// </summary>
        public char EntrustPriceType { get; set; }
        /// <summary>
        /// 报单价格
        /// </summary>
        public double InsPrice { get; set; }
        /// <summary>
        /// 报单量目标类型
        /// </summary>
        public char StockTargetType { get; set; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public double InsAmount { get; set; }
        /// <summary>
        /// 委托金额
        /// </summary>
        public double InsBalance { get; set; }
        /// <summary>
        /// 业务类型 5：现货 2：期货
        /// </summary>
        public char BusinClass { get; set; }
    }
}
