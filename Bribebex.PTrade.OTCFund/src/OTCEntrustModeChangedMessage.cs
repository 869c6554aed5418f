using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// 委托模式发生了变化
    /// </summary>
    public class OTCEntrustModeChangedMessage : MessageBase
    {
        /// <summary>
        /// 委托模式
        /// </summary>
        public EntrustMode EntrustMode { get; set; }
    }
}
