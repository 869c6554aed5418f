/*
 * Parameters for querying intention borrow deals; the user goes to the Request base, and
 * RequestNum and ExchangeType stay 0 until set.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询意向借入成交请求
    /// </summary>
    public class IntentionOfferConfirmQryRequest : Request
    {
        public IntentionOfferConfirmQryRequest(IUser user) : base(user)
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
