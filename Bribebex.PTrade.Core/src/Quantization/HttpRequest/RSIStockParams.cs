namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// RSI选股策略参数类
    /// </summary>
    public class RSIStockParams
    {
        /// <summary>
        /// RSI指标值筛选
        /// </summary>
        public string RSI_params { get; set; }

        /// <summary>
        /// RSI趋势A
        /// </summary>
        public string planA { get; set; }

        /// <summary>
        /// RSI趋势B
        /// </summary>
        public string planB { get; set; }

        /// <summary>
        /// 股价涨跌幅范围
        /// </summary>
        public decimal stock_range { get; set; }

        /// <summary>
        /// 股价涨跌方向
        /// </summary>
        public string stock_direction { get; set; }

        /// <summary>
        /// RSI周期
        /// </summary>
        public string period { get; set; }

        /// <summary>
        /// 股票成交额
        /// </summary>
        public decimal trunover { get; set; }

        /// <summary>
        /// 交易方案ID
        /// </summary>
        public string plan_id { get; set; }

        /// <summary>
        /// 选股状态
        /// </summary>
        public string select_flag { get; set; }
    }
}
