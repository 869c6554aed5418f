namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券交易撤销请求
    /// </summary>
    public class BondTradeCancelRequest : Request
    {
        public BondTradeCancelRequest(IUser user) : base(user)
        {
        }

        public string ExchangeType { get; set; }

        public string EntrustNo { get; set; }

        public string BusinessId { get; set; }

        public string Remark { get; set; }
    }
}
