namespace QUABERIX.Community.Strings
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; each index gives an opaque token
    /// made from it, the same one each time.
    /// </summary>
    internal static class StringResolver
    {
        public static string iDJNOHtv0F(int index)
        {
            return "<StringTable:" + index + ">";
        }
    }
}
