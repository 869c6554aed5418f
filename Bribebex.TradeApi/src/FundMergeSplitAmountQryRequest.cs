/*
 * Holds the market code, stock code and entrust direction for a fund merge or split amount query,
 * sent for the user given to the base request.
 */
namespace Bribebex.TradeApi
{
    public class FundMergeSplitAmountQryRequest:Request
    {
         public FundMergeSplitAmountQryRequest(IUser user) : base(user)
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
        /// 委托方向
        /// </summary>
        public char EntrustBS { get; set; }
    }
}
