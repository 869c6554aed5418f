
/*
 * Holds the filters for querying deals of algorithmic orders by scheme code. The user goes to the
 * Request base, and the constructor presets history and paging values.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 根据策略号查询算法委托历史成交请求体
    /// </summary>
    public class QueryAlgoDealRequest : Request
    {
        /// <summary>
        /// A new request asks for history flag '0' on page 1. The string properties stay null and
        /// SchemeCode stays 0 until set.
        /// </summary>
        public QueryAlgoDealRequest(IUser user) : base(user)
        {
            HisQueryFlag = '0';
            PageIndex = 1;
        }

        public string ExchangeType { get; set; }

        public long SchemeCode { get; set; }

        public string StockCode { get; set; }

        public string MarketNo { get; set; }

        public string EntrustNo { get; set; }

        public string DealNo { get; set; }

        /// <summary>
        /// '0' =昨天 '1'=前天（页面禁用，默认0）
        /// </summary>
        public char HisQueryFlag { get; set; }

        public int PageIndex { get; set; }
    }
}
