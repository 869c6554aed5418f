/*
 * Holds a profit query for one exchange type and operator over a start and end date, plus many
 * entrust, business, self-trade, cancel and five-day amount fields, most of them strings.
 */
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

        /// <summary>
        /// Only hands the user to the base request; every property keeps its default (null for
        /// strings, zero for ints) until assigned.
        /// </summary>
        public QueryAccountProfitRequest(IUser user) : base(user)
        {
        }
        public string AlgoAmount { get; set; }
        public string AlgoselfFailRatio { get; set; }
        public string Algoself_amount { get; set; }
        public string BrokerNo { get; set; }
        /// <summary>
        /// BusinessAmount and EntrustAmount are ints while their self and ratio counterparts are
        /// strings, so these two read 0 rather than null when left unset.
        /// </summary>
        public int BusinessAmount { get; set; }
        public string BusinessSelfAmount { get; set; }
        public string Department { get; set; }
        public int EntrustAmount { get; set; }
        public string EntrustSelfAmount { get; set; }
        public string SelfTradeSelfProportion { get; set; }
        public string StockAccount { get; set; }
        public string TotalCancelRatio { get; set; }
        public string W5DayAvgBwsinessAmount { get; set; }
        public string W5DayBusinessAmount { get; set; }
        public string W5DaySelfBusinessAmount { get; set; }
    }
}
