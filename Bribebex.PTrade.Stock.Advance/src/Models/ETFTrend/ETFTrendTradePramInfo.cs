namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// 交易参数
    /// </summary>
    public class ETFTrendTradePramInfo
    {
        /// <summary>
        /// ETF委托总数量
        /// </summary>
        public int ETFEntrustAmount { get; set; }

        /// <summary>
        /// ETF成交数量
        /// </summary>
        public int ETFDealAmount { get; set; }

        /// <summary>
        /// ETF待成交数量
        /// </summary>
        public int ETFWaitAmount { get; set; }

        /// <summary>
        /// ETF进度条进度
        /// </summary>
        public double ETFSchedule { get; set; }

        /// <summary>
        /// ETF是否成交
        /// </summary>
        public bool IsETFComplete { get; set; }

        /// <summary>
        /// ETF申赎套数
        /// </summary>
        public int BasketUnit { get; set; }

        /// <summary>
        /// ETF委托比例
        /// </summary>
        public int EntrustRatio { get; set; }

        /// <summary>
        /// ETF一键执行类型（ture价差 false数额）
        /// </summary>
        public bool IsPosition { get; set; }

        /// <summary>
        /// ETF涨停不可申购
        /// </summary>
        public bool ExceptBuyUpCode { get; set; }

        /// <summary>
        /// ETF跌停不可申购
        /// </summary>
        public bool ExceptBuyDownCode { get; set; }

        /// <summary>
        /// ETF涨停不可赎回
        /// </summary>
        public bool ExceptSellUpCode { get; set; }

        /// <summary>
        /// ETF跌停不可赎回
        /// </summary>
        public bool ExceptSellDownCode { get; set; }

        /// <summary>
        /// ETF计算的交易总数量
        /// </summary>
        public int ETFCalculateEntrustAmount { get; set; }
    }
}
