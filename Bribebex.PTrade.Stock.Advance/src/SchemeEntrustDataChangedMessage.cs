/*
 * Carries the scheme, stock and market that had a change in entrust data, as a MessageBase
 * subclass. It holds the same three values as the deal data message but is a separate type, so the
 * two kinds of change stay distinct.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 方案委托数据发生变化时消息
    /// </summary>
    public class SchemeEntrustDataChangedMessage : MessageBase
    {
        /// <summary>
        /// 方案委托数据发生变化的消息
        /// </summary>
        /// <param name="schemeCode">方案编号</param>
        /// <param name="stockCode">股票代码</param>
        /// <param name="marketNo">市场代码</param>
        public SchemeEntrustDataChangedMessage(long schemeCode,string stockCode,string marketNo)
        {
            // The constructor copies its three arguments without checking them. A null stock code
            // or market number stays null.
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
        /// The market number is kept as a string, matching the type the constructor takes.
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
