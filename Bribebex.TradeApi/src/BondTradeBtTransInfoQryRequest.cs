namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券交易成交信息查询请求
    /// </summary>
    public class BondTradeBtTransInfoQryRequest : Request
    {
        public BondTradeBtTransInfoQryRequest(IUser user) : base(user)
        {
        }

        public string ExchangeType { get; set; }

        public string StockCode { get; set; }

        public string EnEntrustProp { get; set; }

        public string TraderId { get; set; }

        public string AgencyNo { get; set; }

        public string BondInvestorId { get; set; }

        public string CbpConferId { get; set; }

        public string EnBondTradeTransStatus { get; set; }
    }
}
