/*
 * Carries the scheme, stock and market that had a change in deal data, as a MessageBase subclass.
 * The constructor fills all three values, and the public setters can still change them afterwards.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 方案成交数据发生变化时消息
    /// </summary>
    public class SchemeDealDataChangedMessage : MessageBase
    {
        /// <summary>
        /// 修改的方案消息
        /// </summary>
        /// <param name="schemeCode">方案编号</param>
        /// <param name="stockCode">股票代码</param>
        /// <param name="marketNo">市场代码</param>
        public SchemeDealDataChangedMessage(long schemeCode,string stockCode,string marketNo)
        {
            // No argument is checked here. A null or empty stock code or market number is stored
            // as is, so receivers must handle those cases themselves.
            this.SchemeCode = schemeCode;
            this.StockCode = stockCode;
            this.MarketNo = marketNo;
        }
        private long _schemeCode;
        /// <summary>
        /// 方案编号
        /// </summary>
        public long SchemeCode
        {
            get
            {
                return _schemeCode;
            }
            set
            {
                _schemeCode = value;
            }
        }

        private string _stockCode;
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get
            {
                return _stockCode;
            }
            set
            {
                _stockCode = value;
            }
        }

        /// <summary>
        /// The market number is a string, not a number. It is kept as a value separate from the
        /// stock code rather than joined with it into one key.
        /// </summary>
        private string _marketNo;
        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketNo
        {
            get
            {
                return _marketNo;
            }
            set
            {
                _marketNo = value;
            }
        }

    }
}
