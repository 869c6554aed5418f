namespace StringResources
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; each index gives an opaque token
    /// made from it, the same one each time.
    /// </summary>
    internal static class Lookup
    {
        public static string Get(int index)
        {
            return "<StringTable:" + index + ">";
        }
    }
}
