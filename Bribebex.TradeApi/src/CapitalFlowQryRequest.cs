
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Paged cash-flow query; PositionStr marks where the page starts and RequestNum caps the rows
    /// returned.
    /// </summary>
    public class CapitalFlowQryRequest : Request
    {
        /// <summary>
        /// The query runs under the given user's account.
        /// </summary>
        public CapitalFlowQryRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求行数
        /// </summary>
        public int RequestNum { get; set; }

        /// <summary> 开始日期(Z) </summary>
        public int StartDate { get; set; }
        /// <summary> 结束日期(Z) </summary>
        public int EndDate { get; set; }
    }
}
