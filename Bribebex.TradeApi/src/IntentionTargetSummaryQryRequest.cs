
/*
 * Holds the inputs for an intention target summary query. The constructor only hands the IUser to
 * Request, so each filter below keeps its default, null or 0, until it is set.
 */
namespace Bribebex.TradeApi
{
    public class IntentionTargetSummaryQryRequest : Request
    {
        /// <summary>
        /// 头寸段请求串 上 股东代码（10）+交易市场（2）+证券代码（6）+委托时间（8）+交易编号（10）   深  股东代码（10）+交易市场（2）+证券代码（6）+委托编号（10）
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        public IntentionTargetSummaryQryRequest(IUser user) : base(user)
		{
		}


        public string StockNo { get; set; }
        public string StockMarket { get; set; }
        /// <summary>
        /// An int side, so it reads 0 when the caller does not assign it.
        /// </summary>
        public int OrderSide { get; set; }
        public string StockAccount { get; set; }
        public string SeatNo { get; set; }
        public int ExchangeType { get; set; }
        public string IntentionCode { get; set; }
        public string StockCode { get; set; }
        public string TradeType { get; set; }
    }
}
