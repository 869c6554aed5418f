
/*
 * Describes an intention order query, built with an IUser and filled through properties. By its
 * comment, the new PositionStr layout is 10+8+10+2+6+10 = 46 characters and the old one is
 * 8+10+2+6+10 = 36.
 */
namespace Bribebex.TradeApi
{
    public class IntentionEntrustQryRequest : Request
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
        /// 头寸段请求串 新版 交易编号（10）+委托时间（8）+股东代码（10）+交易市场（2）+证券代码（6）+意向成交证券编号（10）  旧版 委托时间（8）+股东代码（10）+交易市场（2）+证券代码（6）+委托编号（10）
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        public IntentionEntrustQryRequest(IUser user) : base(user)
		{
		}


        public string SeatNo { get; set; }
        public string IntentionCode { get; set; }
        public string StockCode { get; set; }
        public string IncrementFlag { get; set; }
        public string QueryMode { get; set; }
        public string ModifyDate { get; set; }
        public string HistoryFlag { get; set; }
        /// <summary>
        /// Numeric market code, which stays at 0 if the caller never sets it.
        /// </summary>
        public int ExchangeType { get; set; }
    }
}
