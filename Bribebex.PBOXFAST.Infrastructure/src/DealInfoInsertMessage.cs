/*
 * Carries one deal, typed as IDealQryResponse, with its DealDictionaryKey plus the fund account
 * and asset property.
 */
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class DealInfoInsertMessage : MessageBase
    {
        public string FundAccount { get; set; }

        public char AssetProp { get; set; }

        public DealDictionaryKey DealDictionaryKey { get; set; }

        public IDealQryResponse Deal { get; set; }
    }
}
