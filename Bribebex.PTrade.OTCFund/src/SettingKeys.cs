// Stand-in for the setting key table that the OTC order panel reads and no file of the tree holds: the
// value is an opaque token made from its own name, the same each time, as TradeRule.cs does; nothing
// is guessed.
namespace Bribebex.PTrade.OTCFund
{
    internal static class SettingKeys
    {
        internal const string EnProdCodeKind = "SettingKeys.EnProdCodeKind";
    }
}
