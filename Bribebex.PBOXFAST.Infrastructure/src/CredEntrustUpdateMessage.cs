/*
 * Wraps a single MarginEntrustQryResponse as the message payload for margin entrust changes.
 */
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class CredEntrustUpdateMessage : MessageBase
    {
        /// <summary>
        /// 当前委托变化
        /// </summary>
        public MarginEntrustQryResponse EntrustInfo { get; set; }
    }
}
