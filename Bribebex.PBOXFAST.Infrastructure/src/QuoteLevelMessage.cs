using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 行情深度消息
    /// </summary>
    public class QuoteLevelMessage : MessageBase
    {
        /// <summary>
        /// 行情深度
        /// </summary>
        public QuoteLevel QuoteLevel { get; set; }

    }
}
