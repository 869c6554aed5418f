namespace Bribebex.TradeApi
{
    /// <summary>
    /// Request for the list of marginable stocks. It carries a market code, a stock code, a
    /// position string and a record count alongside the user.
    /// </summary>
    public class MarglorneVexInfoQryRequest:Request
    {
        public MarglorneVexInfoQryRequest(IUser user) : base(user)
        {
        }
        /// <summary>
        /// 交易市场代码
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 持仓
        /// </summary>
        public string PositionStr { get; set; }
        /// <summary>
        /// 请求笔数
        /// </summary>
        public int RequestNum { get; set; }
    }
}
