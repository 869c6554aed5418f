
/*
 * Holds the exchange type and scheme code for querying a scheme's child orders.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询策略子单请求体
    /// </summary>
    public class QuerySchemeInsInfoRequest : Request
    {
        public QuerySchemeInsInfoRequest(IUser user) : base(user)
        {
        }

        public string ExchangeType { get; set; }

        /// <summary>
        /// Stays 0 unless assigned.
        /// </summary>
        public long SchemeCode { get; set; }
    }
}
