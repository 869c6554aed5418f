namespace Bribebex.PTrade.Themes
{
    /// <summary>
    /// Stand-in for the hidden resource strings: nothing is decoded; TUXoQ2cA2 gives an opaque
    /// token made from the key, the same one each time.
    /// </summary>
    internal static class ResourceStrings
    {
        public static string TUXoQ2cA2(int key)
        {
            return "{ResourceStrings:" + key + "}";
        }
    }
}
