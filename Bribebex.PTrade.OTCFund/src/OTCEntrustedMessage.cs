using System;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// OTC下单完成消息
    /// </summary>
    public class OTCEntrustedMessage : MessageBase
    {
        /// <summary>
        /// 买卖类型
        /// </summary>
        public char Type { get; set; }
    }
}
