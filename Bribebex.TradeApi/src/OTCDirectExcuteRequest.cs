/*
 * Bundles an operator's credentials, the dated direct-order identifiers and the order's trade
 * details into one request object; the constructor passes only the user to the base Request, so
 * every other property is assigned afterwards.
 */
namespace Bribebex.TradeApi
{
    public class OTCDirectExcuteRequest : Request
    {
        public OTCDirectExcuteRequest(IUser user) : base(user) { }


        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }
        /// <summary>
        /// 操作员操作密码
        /// </summary>
        public string OpPassword { get; set; }
        /// <summary>
        /// 委托日期
        /// </summary>
        public int InitDate { get; set; }
        /// <summary>
        /// 委托编号
        /// </summary>
        public int DirectNo { get; set; }
        public int OrderNo { get; set; }
        public string AcctExchType { get; set; }
        /// <summary>
        /// Char flags that are never assigned hold '\0' rather than null.
        /// </summary>
        public char AcctDirectFlag { get; set; }
        public char OrderType { get; set; }
        public char PlaceType { get; set; }
        public string TransCode { get; set; }
        public char OrderWay { get; set; }
        /// <summary>
        /// Value, amount and price travel as strings rather than numbers, so their formatting is
        /// left to whoever fills them in.
        /// </summary>
        public string EntrustTotalValue { get; set; }
        public string EntrustTotalAmt { get; set; }
        public string ProdCode { get; set; }
        public string TransPrice { get; set; }
        public string OtcTxacc { get; set; }
        public string OtcOrgcode { get; set; }
        public string TAAcc { get; set; }
        public string OpRemark { get; set; }
    }
}
