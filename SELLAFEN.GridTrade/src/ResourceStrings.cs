namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// The module's message texts, read by number. Their content is not in this program: each
    /// number gives an opaque token made from it, the same one each time.
    /// </summary>
    internal static class ResourceStrings
    {
        internal static class StringTable
        {
            public static string Get(int index)
            {
                return "{StringTable:" + index + "}";
            }
        }
    }
}
