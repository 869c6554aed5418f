namespace Bribebex.TradeApi
{
    /// <summary>
    /// 获取策略股票请求类
    /// </summary>
    public class QueryStrategyStockCodeRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryStrategyStockCodeRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        /// 交易柜台编号
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 策略提供商
        /// </summary>
        public int StrategyProviderId { get; set; }
        /// <summary>
        /// 策略id
        /// </summary>
        public int StrategyId { get; set; }
        /// <summary>
        /// 是否查询当日后台已被校验过不在合法证券列表中的股票
        /// </summary>
        public char  ValidFlag { get; set; }

        public string ProdCode { get; set; }
    }
}
