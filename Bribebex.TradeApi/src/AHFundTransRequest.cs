using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///     沪a、深A转托管请求
    /// </summary>
    public class AHFundTransRequest : Request
    {
        /// <summary>
        ///     构造一个沪a、深A转托管请求。
        /// </summary>
        /// <param name="user">交易账号</param>
        public AHFundTransRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        ///     交易所类别
        /// </summary>
        public string ExchangeType
        {
            get;
            set;
        }

        /// <summary>
        ///     股票代码
        /// </summary>
        public string StockCode
        {
            get;
            set;
        }

        /// <summary>
        ///     转托管代码  托转撤
        /// </summary>
        public string TransCode
        {
            // Free-form string; the summary lists three meanings but no codes, so values come from
            // the caller unchecked.
            get;
            set;
        }

        /// <summary>
        ///     委托数量
        /// </summary>
        public int EntrustAmount
        {
            // Whole-share count; defaults to 0 when left unset.
            get;
            set;
        }
    }
}
