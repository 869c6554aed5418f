namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向借出股票代码查询请求
    /// </summary>
    public class IntentionLendCodeQryRequest : Request
    {
        /// <summary>
        /// This type adds no fields. Its content comes only from the user passed to the base
        /// Request.
        /// </summary>
        public IntentionLendCodeQryRequest(IUser user) : base(user)
        {
        }
    }
}
