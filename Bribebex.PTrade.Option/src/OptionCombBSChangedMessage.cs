/*
 * Message carrying a combination buy/sell direction as one char, sent through the MessageBase
 * infrastructure when that direction changes.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// 期权组合买卖方向发生变化的消息
    /// </summary>
    public class OptionCombBSChangedMessage : MessageBase
    {
        #region Properties

        private char _combBS;
        /// <summary>
        /// 组合买卖方向
        /// </summary>
        public char CombBS
        {
            get { return _combBS; }
            set { _combBS = value; }
        }

        #endregion
    }
}
