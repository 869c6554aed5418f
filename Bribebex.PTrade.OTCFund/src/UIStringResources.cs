// Stand-in for the UI string table that the OTC direct-order query reads by key and no file of the tree
// holds: GetString returns an opaque token made from its key, the same each time, as the hidden-string
// stand-ins give; nothing is guessed.
namespace Bribebex.PTrade.OTCFund
{
    internal static class UIStringResources
    {
        public static string GetString(string key)
        {
            return "UIStringResources." + key;
        }
    }
}
