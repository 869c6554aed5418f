
/*
 * Holds the filters for querying scheme information, with LastFlag preset by the constructor.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询委托策略代码信息请求体
    /// </summary>
    public class QuerySchemeInfoRequest : Request
    {
        public QuerySchemeInfoRequest(IUser user) : base(user)
        {
            // Unless a caller overrides it, each request is sent with LastFlag '1'.
            LastFlag = '1';
        }

        public string ExchangeType { get; set; }

        public int CreateDate { get; set; }

        public long SchemeCode { get; set; }

        public long SchemeBatchNo { get; set; }

        public char LastFlag { get; set; }
    }
}
