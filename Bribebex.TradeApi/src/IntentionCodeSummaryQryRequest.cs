
/*
 * Bundles the query parameters for an intention-code summary. Going by its comment, PositionStr is
 * 6+2+10 = 18 characters for Shanghai and 6+2 = 8 for Shenzhen.
 */
namespace Bribebex.TradeApi
{
    public class IntentionCodeSummaryQryRequest : Request
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 头寸段请求串  上 证券代码（6）+交易市场（2）+最后一笔证券编号（10）    深 证券代码（6）+交易市场（2）
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        public IntentionCodeSummaryQryRequest(IUser user) : base(user)
		{
		}


        public string StockAccount { get; set; }
        public string SeatNo { get; set; }
        public string IntentionCode { get; set; }
        public string TradeType { get; set; }
        /// <summary>
        /// Held as an int, unlike the string ExchangeType in HisDataStockQryRequest, so an
        /// unassigned market reads as 0.
        /// </summary>
        public int ExchangeType { get; set; }
    }
}
