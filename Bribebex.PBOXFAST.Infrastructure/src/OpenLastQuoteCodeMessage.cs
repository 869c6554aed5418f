/*
 * Message that carries a quote code together with a user type.
 */
using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 使用这个消息进行打开当前的最新的代码
    /// </summary>
    public class OpenLastQuoteCodeMessage : MessageBase
    {
        /// <summary>
        /// This stays null until a sender assigns it.
        /// </summary>
        public QuoteCode QuoteCode { get; set; }

        public UserType userType { get; set; }

    }
}
