/*
 * Carries the code of the newly selected scheme and a group number, as a MessageBase subclass.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 方案的选择发生变化时消息
    /// </summary>
    public class SchemeSelectedChangedMessage : MessageBase
    {
        /// <summary>
        /// 方案的选择发生变化时消息
        /// </summary>
        /// <param name="schemeCode">方案编号</param>
        /// <param name="groupId">分组号</param>
        public SchemeSelectedChangedMessage(long schemeCode,int groupId)
        {
            this.SchemeCode = schemeCode;
            // The group number goes into the GroupId member inherited from MessageBase, not into a
            // field of this class.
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
    }
}
