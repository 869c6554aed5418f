using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Carries account, exchange and asset property for voting-related views.
    /// </summary>
    public class VoteMessage : MessageBase
    {
        public string ExchangeType { get; set; }
        public string FundAccount { get; set; }
        public char AssetProp { get; set; }
    }
}
