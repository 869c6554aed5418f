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
    }
}
