using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Profit query over a date range for one exchange type and operator.
    /// </summary>
    public class QueryAccountProfitRequest : Request
    {
        /// <summary>
        /// 交易类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 客户号
        /// </summary>
        public string OperatorNo { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public int StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate { get; set; }

        /// <summary>
        /// 参数列表
        /// </summary>
        public string ParamList { get; set; }

        public QueryAccountProfitRequest(IUser user) : base(user)
        {
        }
    }
}
