namespace Bribebex.TradeApi
{
    /// <summary>
    /// 策略信号股票池查询请求
    /// </summary>
    public class StrategySignalStockQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public StrategySignalStockQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// An int defaulting to zero; nothing here checks that it is set.
        /// </summary>
        private int strategyNo;
        /// <summary>
        /// 策略编号
        /// </summary>
        public int StrategyNo { get { return strategyNo; } set { strategyNo = value; } }

        /// <summary>
        /// Stock code and market are independent strings, and neither is checked against the other
        /// here.
        /// </summary>
        private string stockCode;
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get { return stockCode; } set { stockCode = value; } }

        /// <summary>
        /// A free-form string, null until set; no value list is enforced here.
        /// </summary>
        private string exchangeType;
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get { return exchangeType; } set { exchangeType = value; } }


    }
}
