namespace Bribebex.TradeApi
{
    /// <summary>
    /// Margin rates for one contract and hedge flag under one fund account; long and short sides
    /// each carry a ratio and a separate fee amount.
    /// </summary>
    public class FutuQryMarginRateResponse : Response
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get; set; }
        
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string ContractCode { get; set; }

        /// <summary>
        /// 投机套保标志;
        /// </summary>
        public char HedgeFlag { get; set; }
        
        /// <summary>
        /// 多头保证金比例;
        /// </summary>
        public double LongMarginRatio { get; set; }

        
        /// <summary>
        /// 多头保证金费用;
        /// </summary>
        public double LongMarginFare { get; set; }

        
        /// <summary>
        /// 空头保证金比例;
        /// </summary>
        public double ShortMarginRatio { get; set; }

        
        /// <summary>
        /// 空头保证金费用;
        /// </summary>
        public double ShortMarginFare { get; set; }
        
        /// <summary>
        /// 客户代码
        /// </summary>
        public string AccountCode { get; set; }
        
        /// <summary>
        /// 资产账号
        /// </summary>
        public string AssetNo { get; set; }
        public double MarginRatio { get; set; }
        public double MaxContract { get; set; }
    }
}
