/*
 * Carries the scheme code and strategy ID of a scheme whose data changed, as a MessageBase
 * subclass.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 方案数据发生变化时消息
    /// </summary>
    public class SchemeDataChangedMessage : MessageBase
    {
        /// <summary>
        /// 修改的方案消息
        /// </summary>
        /// <param name="schemeCode">方案编号</param>
        /// <param name="strategyID">策略编号</param>
        public SchemeDataChangedMessage(long schemeCode, int strategyID)
        {
            // The constructor copies its arguments without checking them. Any long and int values,
            // including zero or negative ones, are kept as given.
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

        /// <summary>
        /// The strategy ID is held as an int, while the scheme code is a long.
        /// </summary>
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
