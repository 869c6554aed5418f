namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货查询历史委托
    /// </summary>
    public class FutuQryHisEntrustRequest : FutuRequest
    {
        /// <summary>
        /// Only the user and the two int dates are carried. Nothing here checks that BeginDate is
        /// not after EndDate.
        /// </summary>
        public FutuQryHisEntrustRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 开始日期 近18个月
        /// </summary>
        public int BeginDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate { get; set; }
    }
}
