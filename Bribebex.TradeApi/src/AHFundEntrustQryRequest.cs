namespace Bribebex.TradeApi
{
    /// <summary>
    /// AH基金委托查询请求
    /// </summary>
    public class AHFundEntrustQryRequest : Request
    {
        /// <summary>
        /// 默认构造函数，需要指定交易用户
        /// </summary>
        /// <param name="user">交易/行情用户</param>
        public AHFundEntrustQryRequest(IUser user) : base(user)
        {

        }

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
