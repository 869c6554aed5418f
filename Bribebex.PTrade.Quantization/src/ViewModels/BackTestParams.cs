namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Plain settings bag for a back-test run, with no validation. Price bounds, take-profit and
    /// stop-loss values and fund sizes are decimals, while the two next-day switches are ints and
    /// the times are strings, so callers must agree on the encoding of those.
    /// </summary>
    public class BackTestParams
    {
        /// <summary>
        /// 策略组Id
        /// </summary>
        public string StrategyIds { get; set; }
        /// <summary>
        /// 买入价下限
        /// </summary>
        public decimal BuyPriceLow { get; set; }
        /// <summary>
        /// 买入价上限
        /// </summary>
        public decimal BuyPriceHigh { get; set; }
        /// <summary>
        /// 止盈价
        /// </summary>
        public decimal ProfitPrice { get; set; }
        /// <summary>
        /// 止损价
        /// </summary>
        public decimal LossPrice { get; set; }

        /// <summary>
        /// 止盈比例
        /// </summary>
        public decimal ProfitPosition { get; set; }

        /// <summary>
        /// 止损比例
        /// </summary>
        public decimal LossPosition { get; set; }

        /// <summary>
        /// 基础金额
        /// </summary>
        public decimal BasicFund { get; set; }

        /// <summary>
        /// 个股涨停单日涨幅
        /// </summary>
        public decimal SinglePrecent { get; set; }

        /// <summary>
        /// 个股金额
        /// </summary>
        public decimal SingleFund { get; set; }

      
        /// <summary>
        /// 最大持仓数量
        /// </summary>
        public int HoldNumber { get; set; }

        /// <summary>
        /// 是否开启次日买入
        /// </summary>
        public int CheckAutoPurchase { get; set; }

        /// <summary>
        /// 是否开启次日止损
        /// </summary>
        public int CheckAutoRepo { get; set; }

        /// <summary>
        /// 买入时间
        /// </summary>
        public string BuyTime { get; set; }

        /// <summary>
        /// 卖出时间
        /// </summary>
        public string SellTime { get; set; }

        /// <summary>
        /// 是否使用试运转时间
        /// </summary>
        public string TradeTime { get; set; }
        
        

    }
}
