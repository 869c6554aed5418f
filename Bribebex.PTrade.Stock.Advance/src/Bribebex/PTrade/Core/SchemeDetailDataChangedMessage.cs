/*
 * Carries the code of a scheme whose detail data changed, as a MessageBase subclass. The
 * constructor sets the code, and the plain property can still change it afterwards.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 方案细节数据变化时的消息
    /// </summary>
    public class SchemeDetailDataChangedMessage : MessageBase
    {
        public SchemeDetailDataChangedMessage(long schemeCode)
        {
            this.SchemeCode = schemeCode;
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
    }
}
