using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///     沪a、深a转A请求。
    /// </summary>
    public class AHFundSplitRequest : Request
    {
        /// <summary>
        ///     构造一个沪a、深A转A请求。
        /// </summary>
        /// <param name="user">交易账户指示</param>
        public AHFundSplitRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        ///     交易所类别（H沪A或F深A）
        /// </summary>
        public string ExchangeType
        {
            // Holds the exchange letter as a string, H or F per the summary; nothing here checks
            // it, so any other value passes through unchanged.
            get;
            set;
        }

        /// <summary>
        ///     交易股票代码
        /// </summary>
        public string StockCode
        {
            get;
            set;
        }

        /// <summary>
        ///     委托数量
        /// </summary>
        public int EntrustAmount
        {
            // An int count of shares; zero or negative amounts are not rejected here.
            get;
            set;
        }

        /// <summary>
        ///     买卖标志（ 1买  2卖）
        /// </summary>
        public char EntrustBS
        {
            // A char, so the side is the character '1' or '2', not the integers 1 and 2; an unset
            // field is '\0'.
            get;
            set;
        }

        /// <summary>
        ///     委托属性
        /// </summary>
        public string EntrustProp
        {
            get;
            set;
        }
    }
}
