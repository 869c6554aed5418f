namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货查询结算单内容
    /// </summary>
    public class FutuQrySettlementRequest : FutuRequest
    {
        /// <summary>
        /// Only the user and InitDate are kept. InitDate is written as yyyyMMdd, so 20160101 is
        /// January 1, 2016.
        /// </summary>
        public FutuQrySettlementRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 获取结算单初始日期 格式为20160101
        /// </summary>
        public int InitDate { get; set; }
    }
}
