
/*
 * Gathers the filters for an extended intention order query, including LogNo and HistoryFlag. By
 * its comment, PositionStr is 10+2+6+8+10 = 36 characters for Shanghai and 10+2+6+10 = 28 for
 * Shenzhen.
 */
namespace Bribebex.TradeApi
{
    public class IntentionExtendEntrustQryRequest : Request
    {
        /// <summary>
        /// 证券账户
        /// </summary>
        public string StockAccount { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// 头寸段请求串  上 股东代码（10）+交易市场（2）+证券代码（6）+委托时间（8）+交易编号（10）   深    股东代码（10）+交易市场（2）+证券代码（6）+委托编号（10）
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        public IntentionExtendEntrustQryRequest(IUser user) : base(user)
		{
		}


        public string SeatNo { get; set; }
        public string LogNo { get; set; }
        public string IntentionCode { get; set; }
        public string StockCode { get; set; }
        public string HistoryFlag { get; set; }
        /// <summary>
        /// Stored as an int, so an unassigned market reads as 0.
        /// </summary>
        public int ExchangeType { get; set; }
    }
}
