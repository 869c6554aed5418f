/*
 * Carries the scheme, stock and market of the scheme detail that became selected, as a MessageBase
 * subclass. It also takes a group number, which it stores in the base class.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 方案细节的选择发生变化时消息
    /// </summary>
    public class SchemeDetailSelectedChangedMessage : MessageBase
    {
        /// <summary>
        /// 方案细节的选择发生变化时消息
        /// </summary>
        /// <param name="schemeCode">方案编号</param>
        /// <param name="stockCode">股票代码</param>
        /// <param name="marketNo">市场代码</param>
        /// <param name="groupId">分组号</param>
        public SchemeDetailSelectedChangedMessage(long schemeCode, string stockCode, string marketNo, int groupId)
        {
            this.SchemeCode = schemeCode;
            this.StockCode = stockCode;
            this.MarketNo = marketNo;
            // The group number is not kept in this class. It is written to the GroupId member
            // inherited from MessageBase, so readers get it from there, and this class has no
            // property of its own for it.
            base.GroupId = groupId;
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

        /// <summary>
        /// Like the market number, the stock code may be null or empty. The constructor stores
        /// whatever it receives.
        /// </summary>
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
