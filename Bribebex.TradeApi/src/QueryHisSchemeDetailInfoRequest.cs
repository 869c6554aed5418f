
/*
 * Holds the filters for querying historical child orders of a scheme. The constructor only
 * forwards the user, so every property keeps its type default until assigned.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 根据策略代码查询委托子单信息请求体
    /// </summary>
    public class QueryHisSchemeDetailInfoRequest : Request
    {
        public QueryHisSchemeDetailInfoRequest(IUser user) : base(user)
        {
        }

        public string ExchangeType { get; set; }

        /// <summary>
        /// Dates are plain ints, and both stay 0 unless set.
        /// </summary>
        public int BeginDate { get; set; }

        public int EndDate { get; set; }

        public string SchemeCode { get; set; }

        public string SchemeInsCode { get; set; }
        public string BeginEntrustNo { get; set; }
        public string FundCode { get; set; }
        public string OperatorNo { get; set; }
        /// <summary>
        /// Unset, this holds the char default '\0'.
        /// </summary>
        public char QueryMode { get; set; }
        public string ReportCode { get; set; }
    }
}
