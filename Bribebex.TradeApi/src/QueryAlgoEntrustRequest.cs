
/*
 * Holds the filters for querying algorithmic orders by scheme code. The user goes to the Request
 * base, and the constructor presets the history flag and page.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 根据策略号查询算法委托历史成交请求体
    /// </summary>
    public class QueryAlgoEntrustRequest : Request
    {
        /// <summary>
        /// A new request starts with history flag '0' and page 1.
        /// </summary>
        public QueryAlgoEntrustRequest(IUser user) : base(user)
        {
            HisQueryFlag = '0';
            PageIndex = 1;
        }

        public string ExchangeType { get; set; }

        public long SchemeCode { get; set; }

        public string StockCode { get; set; }

        public string MarketNo { get; set; }

        /// <summary>
        /// '0' =昨天 '1'=前天（页面禁用，默认0）
        /// </summary>
        public char HisQueryFlag { get; set; }

        public string EntrustNo { get; set; }

        public int PageIndex { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays 0 unless the caller assigns it.
        /// </summary>
        public int PageSize { get; set; }
    }
}
