/*
 * Message that carries only a fund account, derived from MessageBase.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class MarginQuoteAdjustUpdateMessage : MessageBase
    {
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get; set; }
    }
}
