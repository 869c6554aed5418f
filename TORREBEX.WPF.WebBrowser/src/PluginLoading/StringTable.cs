namespace CIavG0eogvUeIPA3wM
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; each index gives an opaque token
    /// made from it, the same one each time.
    /// </summary>
    internal static class StringTable
    {
        public static string QWuwZro6IJ(int index)
        {
            return "{StringTable:" + index + "}";
        }
    }
}
