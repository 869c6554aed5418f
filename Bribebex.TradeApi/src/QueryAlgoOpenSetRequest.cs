
/*
 * Carries the query for the default algorithm opening page. The constructor only forwards the
 * user.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询默认算法开通页面请求
    /// </summary>
    public class QueryAlgoOpenSetRequest : Request
    {
        public QueryAlgoOpenSetRequest(IUser user) : base(user)
        {
        }
        public string BackType { get; set; }
        public string BrokerNo { get; set; }
        public string StockAccount { get; set; }
        /// <summary>
        /// Left at 0 unless assigned.
        /// </summary>
        public int StrategyId { get; set; }
    }
}
