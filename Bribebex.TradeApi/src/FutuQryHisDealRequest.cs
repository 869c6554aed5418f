namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货查询历史成交
    /// </summary>
    public class FutuQryHisDealRequest : FutuRequest
    {
        /// <summary>
        /// The user passed in goes to the FutuRequest base. BeginDate and EndDate are plain ints,
        /// and PositionStr is kept as given.
        /// </summary>
        public FutuQryHisDealRequest(IUser user) : base(user)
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

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }
    }
}
