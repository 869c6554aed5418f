namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向借入预受类型股票代码查询请求
    /// </summary>
    public class IntentionBorrowCodeQryRequest : Request
    {
        /// <summary>
        /// This type adds no fields. Its content comes only from the user passed to the base
        /// Request.
        /// </summary>
        public IntentionBorrowCodeQryRequest(IUser user) : base(user)
        {
        }
    }
}
