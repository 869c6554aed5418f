namespace Bribebex.TradeApi
{
    /// <summary>
    /// AH基金撤单请求
    /// </summary>
    public class AHFundWithdrawRequest : Request
    {
        /// <summary>
        /// 默认构造函数，需要指定交易用户
        /// </summary>
        /// <param name="user">交易/行情用户</param>
        public AHFundWithdrawRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }

        /// <summary>
        /// 委托方向
        /// </summary>
        public string EntrustProp { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        public string ExchangeType { get; set; }

    }
}
