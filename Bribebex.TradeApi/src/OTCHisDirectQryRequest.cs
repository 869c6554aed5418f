/*
 * Describes a historical direct-order query: operator credentials, an int date range, paging
 * fields and optional order filters, all plain properties filled in after the user is passed to
 * the base Request.
 */
namespace Bribebex.TradeApi
{
    public class OTCHisDirectQryRequest : Request
    {
        public OTCHisDirectQryRequest(IUser user) : base(user) { }


        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }
        /// <summary>
        /// 操作员操作密码
        /// </summary>
        public string OpPassword { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public int BeginDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate { get; set; }
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }
        /// <summary>
        /// Page and row count are strings here, next to the PositionStr locator.
        /// </summary>
        public string PageRequest { get; set; }
        public string QueryRows { get; set; }
        public char OrderType { get; set; }
        public char PlaceType { get; set; }
        public char OrderWay { get; set; }
        public char Status { get; set; }
        /// <summary>
        /// These dates are strings, separate from the int BeginDate and EndDate above.
        /// </summary>
        public string CsfcBeginDate { get; set; }
        public string CsfcEndDate { get; set; }
        public string ProdCode { get; set; }
        /// <summary>
        /// OrderNo is a string here but an int in OTCDirectExcuteRequest.
        /// </summary>
        public string OrderNo { get; set; }
    }
}
