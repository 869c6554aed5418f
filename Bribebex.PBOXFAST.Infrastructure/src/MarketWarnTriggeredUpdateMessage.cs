/*
 * Message that carries one triggered market warning.
 */
using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 市场预警触发消息
    /// </summary>
    public class MarketWarnTriggeredUpdateMessage : MessageBase
    {
        /// <summary>
        /// The class never creates this, so it stays null until a sender assigns it.
        /// </summary>
        public MarketWarnInfo MarketWarnTriggeredInfo { get; set; }
    }
}
