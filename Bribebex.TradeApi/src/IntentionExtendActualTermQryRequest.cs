/*
 * Parameters for the intention renewal actual-term query: the original contract end date plus
 * renewal days, with the user handed to the Request base.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向续借实际期限查询请求
    /// </summary>
    public class IntentionExtendActualTermQryRequest : Request
    {
        public IntentionExtendActualTermQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 原合约到期日
        /// </summary>
        public int CompactEndDate { get; set; }

        /// <summary>
        /// 续借天数
        /// </summary>
        public int EntrustTerm { get; set; }
        public string StockAccount { get; set; }
        public string SeatNo { get; set; }
        public int RequestNum { get; set; }
        public string PositionStr { get; set; }
        /// <summary>
        /// ModifyDate, like the other int fields, stays 0 unless assigned; ExchangeType here is an
        /// int.
        /// </summary>
        public int ModifyDate { get; set; }
        public string IntentionCode { get; set; }
        public string StockCode { get; set; }
        public int ExchangeType { get; set; }
    }
}
