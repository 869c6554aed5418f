/*
 * Parameters for an intention borrow actual-term query, built on Request rather than FutuRequest,
 * with the user handed to the base.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向借入实际期限查询请求
    /// </summary>
    public class IntentionActualTermQryRequest : Request
    {
        public IntentionActualTermQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 交易股票
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        public int StartDate { get; set; }

        /// <summary>
        /// 借入天数
        /// </summary>
        public int EntrustTerm { get; set; }
        /// <summary>
        /// The undocumented fields below default to null or 0; ExchangeType here is a string, while
        /// sibling intention requests declare it as int.
        /// </summary>
        public string StockAccount { get; set; }
        public string SeatNo { get; set; }
        public int RequestNum { get; set; }
        public string PositionStr { get; set; }
        public int ModifyDate { get; set; }
        public string IntentionCode { get; set; }
    }
}
