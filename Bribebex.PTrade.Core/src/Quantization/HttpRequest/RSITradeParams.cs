namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// RSI交易策略参数类
    /// </summary>
    public class RSITradeParams
    {
        /// <summary>
        /// RSI方案A
        /// </summary>
        public string planA { get; set; }

        /// <summary>
        /// RSI价格趋势
        /// </summary>
        public string price_direction { get; set; }

        /// <summary>
        /// RSI指标阈值
        /// </summary>
        public string RSI_period { get; set; }

        /// <summary>
        /// 交易数量
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// 交易ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 交易状态（0：初始化，1：运行，2：交易完成，3：任务删除）
        /// </summary>
        public string order_status { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string create_time { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        public string permission_time { get; set; }

        /// <summary>
        /// 撤单偏离度
        /// </summary>
        public decimal cancel_deviate_rate { get; set; }

        /// <summary>
        /// RSI参数
        /// </summary>
        public string RSI_params { get; set; }

        /// <summary>
        /// 交易方向
        /// </summary>
        public string entrust_bs { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string stock { get; set; }

        /// <summary>
        /// RSI方案B
        /// </summary>
        public string planB { get; set; }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string stock_name { get; set; }

        /// <summary>
        /// 底部
        /// </summary>
        public string ob_status { get; set; }

        /// <summary>
        /// 交易偏离度
        /// </summary>
        public decimal price_range { get; set; }

        /// <summary>
        /// 交易价格类型
        /// </summary>
        public string price_type { get; set; }

        /// <summary>
        /// 限价时间
        /// </summary>
        public int ob_limit_time { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public int over_time { get; set; }
    }
}
