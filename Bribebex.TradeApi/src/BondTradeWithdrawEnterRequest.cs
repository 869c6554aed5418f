namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券交易撤单请求
    /// </summary>
    public class BondTradeWithdrawEnterRequest : Request
    {
        public BondTradeWithdrawEnterRequest(IUser user) : base(user)
        {
        }

        public string ExchangeType { get; set; }

        public string EntrustNo { get; set; }

        public string EntrustNoPrefix { get; set; }
    }
}
