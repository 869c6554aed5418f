
/*
 * Holds the exchange, date range and scheme code for querying historical scheme information.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询历史策略代码信息请求体
    /// </summary>
    public class QueryHisSchemeInfoRequest : Request
    {
        public QueryHisSchemeInfoRequest(IUser user) : base(user)
        {
        }

        public string ExchangeType { get; set; }

        /// <summary>
        /// Both dates are ints and stay 0 unless assigned.
        /// </summary>
        public int BeginDate { get; set; }

        public int EndDate { get; set; }

        public string SchemeCode { get; set; }
    }
}
