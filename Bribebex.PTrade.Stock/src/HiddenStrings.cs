namespace V38RwZFK1Ev9oqvtbG
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; h6tWehcasp gives an opaque token
    /// made from the key, the same one each time.
    /// </summary>
    internal static class n1N9FvYcQAxHciMD7T
    {
        internal static string h6tWehcasp(int key)
        {
            return "{n1N9FvYcQAxHciMD7T:" + key + "}";
        }
    }
}

namespace Bribebex.PTrade.Stock
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Get gives an opaque token made
    /// from the index, the same one each time.
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int index)
        {
            return "{StringTable:" + index + "}";
        }

        /// <summary>The token of Get(15550), the name under which the bond trade cancel screen
        /// (BondTradeCancelViewModel) and the Shenzhen bond-repo screen ask for their query group.</summary>
        internal const string QueryGroupPanel = "{StringTable:15550}";
    }
}
