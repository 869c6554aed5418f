namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向借入未确认类型股票代码查询请求
    /// </summary>
    public class IntentionUnconfirmedCodeQryRequest : Request
    {
        /// <summary>
        /// This type adds no fields. Its content comes only from the user passed to the base
        /// Request.
        /// </summary>
        public IntentionUnconfirmedCodeQryRequest(IUser user) : base(user)
        {
        }
    }
}
