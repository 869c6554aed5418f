namespace Bribebex.WPF.Core
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Get gives an opaque token made
    /// from the index, the same one each time.
    /// </summary>
    internal static class StringTable
    {
        public static string Get(int index)
        {
            return "{StringTable:" + index + "}";
        }
    }
}
