namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券交易委托查询请求
    /// </summary>
    public class BondTradeEntrustQryRequest : Request
    {
        public BondTradeEntrustQryRequest(IUser user) : base(user)
        {
        }

        public string ExchangeType { get; set; }

        public string StockCode { get; set; }

        public string EntrustNo { get; set; }

        public char EntrustType { get; set; }

        public string EnEntrustProp { get; set; }

        public string EnEntrustStatus { get; set; }

        public char QueryFlag { get; set; }
    }
}
