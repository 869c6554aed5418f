/*
 * Carries an AlgoBarSchemSumReturn summary together with the fund account and asset property it
 * belongs to.
 */
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class AlgoBarSumReturnMessage : MessageBase
    {
        public AlgoBarSchemSumReturn SchemSumReturn { get; set; }

        public char AssetProp { get; set; }

        public string FundAccount { get; set; }
    }
}
