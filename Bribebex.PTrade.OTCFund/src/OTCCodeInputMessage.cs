using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// OTC产品组合输入信息
    /// </summary>
    public class OTCCodeInputMessage : MessageBase
    {
        /// <summary>
        /// OTC产品组合构造函数
        /// </summary>
        public OTCCodeInputMessage()
        {
            // Defaults to EntrustCancel, so a sender that never sets EntrustMode delivers that
            // mode rather than the enum's zero value.
            EntrustMode = EntrustMode.EntrustCancel;
        }
        /// <summary>
        /// 产品
        /// </summary>
        public OTCCode Code { get; set; }
        /// <summary>
        /// 交易模式
        /// </summary>
        public EntrustMode EntrustMode { get; set; }
        /// <summary>
        /// 转空产品
        /// </summary>
        public OTCCode SwitchCode { get; set; }
    }
}
