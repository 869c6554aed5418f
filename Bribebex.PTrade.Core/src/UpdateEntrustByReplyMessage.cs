using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Asks listeners to refresh orders for the given fund account.
    /// </summary>
    public class UpdateEntrustByReplyMessage : MessageBase
    {
        public string FundAccount { get; set; }
    }
}
