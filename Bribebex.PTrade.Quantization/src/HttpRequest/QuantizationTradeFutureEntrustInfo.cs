namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// Future order record as returned by the service. Property names stay snake_case so JSON keys
    /// bind directly; renaming one breaks binding. Prices and volumes are nullable decimals, so an
    /// absent field stays null rather than zero; readers must check HasValue before arithmetic.
    /// </summary>
    public class QuantizationTradeFutureEntrustInfo
    {
        /// <summary>
        /// 委托编号
        /// </summary>
        public string entrust_no { get; set; }

        /// <summary>
        /// 交易所
        /// </summary>
        public string exchange { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        public string entrust_time { get; set; }

        /// <summary>
        /// 期货代码（大写）
        /// </summary>
        public string future_code { get; set; }

        /// <summary>
        /// 投机套保类型
        /// </summary>
        public string hedge_type { get; set; }

        /// <summary>
        /// 多空方向
        ///（方向：LONG、多；SHORT，空。流程：OPEN，开仓；CLOSE，平仓）
        /// </summary>
        public string futures_direction { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string error_message { get; set; }

        /// <summary>
        /// 委托方向
        /// </summary>
        public string entrust_bs { get; set; }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string entrust_status { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal? entrust_price { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public decimal? entrust_amount { get; set; }

        /// <summary>
        /// 成交均价
        /// </summary>
        public decimal? business_balance { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        public decimal? business_amount { get; set; }

        /// <summary>
        /// 撤单数量
        /// </summary>
        public decimal? withdraw_amount { get; set; }
    }
}
