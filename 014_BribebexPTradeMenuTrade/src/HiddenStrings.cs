namespace Bribebex.PTrade.Menu.Trade
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Get and EWbtoyXoO give an opaque token made
    /// from the index, the same one each time.
    /// </summary>
    internal static class StringResources
    {
        internal static string Get(int index)
        {
            return "[StringResources:" + index + "]";
        }

        internal static string EWbtoyXoO(int index)
        {
            return "[StringResources.EWbtoyXoO:" + index + "]";
        }
    }
}
