namespace Bribebex.PTrade.Menu.Trade
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Get and EWbtoyXoO give an opaque token made
    /// from the index, the same one each time. The tokens are valid XML names (and element names), since the trade tree reads
    /// attributes of menu.registry under them.
    /// </summary>
    internal static class StringResources
    {
        internal static string Get(int index)
        {
            return "StringResources_" + index;
        }

        internal static string EWbtoyXoO(int index)
        {
            return "StringResources_EWbtoyXoO_" + index;
        }
    }
}
