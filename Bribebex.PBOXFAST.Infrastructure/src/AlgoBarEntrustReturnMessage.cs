/*
 * Carries one entrust query response together with the fund account and asset property it belongs
 * to.
 */
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class AlgoBarEntrustReturnMessage : MessageBase
    {
        public string FundAccount { get; set; }

        public char AssetProp { get; set; }
         
        public EntrustQryResponse EntrustInfo { get; set; }
    }
}
