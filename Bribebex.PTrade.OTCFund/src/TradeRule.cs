// Stand-in for the trade-rule key table that OTCFundService reads and no file of the tree holds: the value
// is an opaque token made from its own name, the same each time, as the hidden-string stand-ins give;
// nothing is guessed.
namespace Bribebex.PTrade.OTCFund.TradeRule.Config.SubJudge
{
    internal static class SubJudge
    {
        internal const string CODE = "TradeRule.Config.SubJudge.SubJudge.CODE";
    }
}
