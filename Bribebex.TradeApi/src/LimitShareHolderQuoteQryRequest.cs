namespace Bribebex.TradeApi
{
    /// <summary>
    /// 限制性情况（股东账户）(LimitShareHolder)
    /// </summary>
    public class LimitShareHolderQuoteQryRequest: Request
    {
        /// <summary>
        /// All three keys are strings and left null unless set; the class name differs from the
        /// file name, so search by class.
        /// </summary>
        public LimitShareHolderQuoteQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string ExchangeType {get;set;}

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode {get;set;}

        /// <summary>
        /// 股东帐号
        /// </summary>
        public string StockAccount {get;set;}

    }
}
