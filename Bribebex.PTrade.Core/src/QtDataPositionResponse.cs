namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Position record. EnableAmount is carried separately from CurrentAmount and is not derived
    /// from it.
    /// </summary>
    public class QtDataPositionResponse
    {
        /// <summary>
        /// 交易市场 
        /// </summary> 
        public string ExchangeType { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 实际库存数量
        /// </summary>
        public int CurrentAmount { get; set; }

        /// <summary>
        /// 可用数量
        /// </summary>
        public int EnableAmount { get; set; }

        /// <summary>
        /// 行情最新价
        /// </summary>
        public double LastPrice { get; set; }

        /// <summary>
        /// 持仓成本
        /// </summary>
        public double CostPrice { get; set; }
    }
}
