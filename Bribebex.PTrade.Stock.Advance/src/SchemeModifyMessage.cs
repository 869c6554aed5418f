/*
 * Carries the scheme code and strategy ID of a scheme that was modified, as a MessageBase
 * subclass. Its values match those of the scheme data changed message, but it is a type of its
 * own.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 方案修改消息
    /// </summary>
    public class SchemeModifyMessage : MessageBase
    {
        /// <summary>
        /// 修改的方案消息
        /// </summary>
        /// <param name="schemeCode">方案编号</param>
        /// <param name="strategyID">策略编号</param>
        public SchemeModifyMessage(long schemeCode, int strategyID)
        {
            // Both values are stored as given, with no range check. They can be overwritten later
            // through the public setters.
            this.SchemeCode = schemeCode;
            this.StrategyID = strategyID;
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

        private int _strategyID;
        /// <summary>
        /// 策略编号
        /// </summary>
        public int StrategyID
        {
            get
            {
                return _strategyID;
            }
            set
            {
                _strategyID = value;
            }
        }
    }
}
