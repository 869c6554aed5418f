namespace Bribebex.TradeApi
{
    /// <summary>
    /// 策略方案撤单请求
    /// </summary>
    public class StrategySchemeWithdrawRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public StrategySchemeWithdrawRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// The only field this request carries; it is left null unless a caller sets it.
        /// </summary>
        private string schemeNo;
        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeNo { get { return schemeNo; } set { schemeNo = value; } }


    }
}
