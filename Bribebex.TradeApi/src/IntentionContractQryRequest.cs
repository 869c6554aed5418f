/*
 * Holds the filter fields for a margin-trading intention contract query, built around the IUser
 * passed to the Request base. Every member is an independent auto-property with no validation or
 * derived value, so anything the caller leaves unset keeps its default: null for strings, 0 for
 * integers.
 */
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券意向合约查询请求
    /// </summary>
    public class IntentionContractQryRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public IntentionContractQryRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount
        {
            get;
            set;
        }
        /// <summary>
        /// 委托编号
        /// </summary>
        public string OrderId
        {
            get;
            set;
        }
        /// <summary>
        /// 头寸
        /// </summary>
        public string PositionStr
        {
            get;
            set;
        }
        /// <summary>
        /// 请求记录数
        /// </summary>
        public int RequestNum
        {
            get;
            set;
        }
        /// <summary>
        /// 业务类型
        /// </summary>
        public string TradeType
        {
            get;
            set;
        }
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            // ExchangeType is a string in this query but an int in the extend, withdraw and offer
            // confirm requests, so a value cannot be copied between them without conversion.
            get;
            set;
        }
        /// <summary>
        /// 委托期限 
        /// </summary>
        public int EntrustTerm
        {
            get;
            set;
        }
        /// <summary>
        /// 证券编码
        /// </summary>
        public string StockCode
        {
            get;
            set;
        }
        /// <summary>
        /// 起始日期
        /// </summary>
        public int BeginDate
        {
            // BeginDate and EndDate are ints and read 0 when unset, while the string
            // QueryStartDate, QueryEndDate and QueryBeginDate read null; the two date styles are
            // separate fields and nothing here keeps them in step.
            get;
            set;
        }
        /// <summary>
        /// 截止日期
        /// </summary>
        public int EndDate
        {
            get;
            set;
        }
        public string SeatNo { get; set; }
        public string CustCode { get; set; }
        public string BusinessCode { get; set; }
        public string IntentionCode { get; set; }
        public string IntentionEntrustCode { get; set; }
        public string HistoryFlag { get; set; }
        public string BusinessStatus { get; set; }
        public string CurrencyNo { get; set; }
        public string QueryStartDate { get; set; }
        public string QueryEndDate { get; set; }
        public string IncrementFlag { get; set; }
        /// <summary>
        /// QueryBeginDate and QueryBeginTime are plain strings, and no date or time format is
        /// checked here.
        /// </summary>
        public string QueryBeginDate { get; set; }
        public string QueryBeginTime { get; set; }
        public string QueryMode { get; set; }
    }
}
