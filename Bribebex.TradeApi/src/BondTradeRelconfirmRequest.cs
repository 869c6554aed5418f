namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券交易成交确认请求
    /// </summary>
    public class BondTradeRelconfirmRequest : Request
    {
        public BondTradeRelconfirmRequest(IUser user) : base(user)
        {
        }

        public string ExecId { get; set; }

        public char TradereportType { get; set; }
    }
}
