/*
 * Parameters for the intention lend code query; the user goes to the Request base and the seven
 * fields are plain properties, strings null and ints 0 by default.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向借出股票代码查询请求
    /// </summary>
    public class IntentionLendCodeQryRequest : Request
    {
        public IntentionLendCodeQryRequest(IUser user) : base(user)
        {
        }
        public string StockAccount { get; set; }
        public string SeatNo { get; set; }
        public int RequestNum { get; set; }
        public string PositionStr { get; set; }
        public string IntentionCode { get; set; }
        public string StockCode { get; set; }
        public int ExchangeType { get; set; }
    }
}
