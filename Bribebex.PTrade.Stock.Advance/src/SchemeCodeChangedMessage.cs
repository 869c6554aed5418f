/*
 * Carries a change of scheme code as a MessageBase subclass. It holds both the code before the
 * change and the code after it, so a receiver can compare the old and new codes.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 方案编号发生变化时消息
    /// </summary>
    public class SchemeCodeChangedMessage : MessageBase
    {
        /// <summary>
        /// 方案编号发生变化时消息
        /// </summary>
        /// <param name="lastSchemeCode">上次的方案编号</param>
        /// <param name="schemeCode">当前方案编号</param>
        public SchemeCodeChangedMessage(long lastSchemeCode, long schemeCode)
        {
            // The constructor takes the previous code first and the current code second, but
            // assigns them in the other order. The order has no effect, because each plain setter
            // writes only its own backing field.
            this.SchemeCode = schemeCode;
            this.LastSchemeCode = lastSchemeCode;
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

        private long _lastSchemeCode;
        /// <summary>
        /// 修改方案之前的方案编号
        /// </summary>
        public long LastSchemeCode
        {
            get
            {
                return _lastSchemeCode;
            }
            set
            {
                _lastSchemeCode = value;
            }
        }
    }
}
