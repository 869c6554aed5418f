namespace Bribebex.TradeApi
{
    /// <summary>
    /// 客户资金流水查询
    /// </summary>
    public class CashFlowQryRequest : Request
    {
        /// <summary>
        /// The dates are plain ints, and nothing checks their order or format. RequestNum defaults
        /// to 0 if it is not set.
        /// </summary>
        public CashFlowQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public int StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate { get; set; }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数量
        /// </summary>
        public int RequestNum { get; set; }
    }
}
