namespace SELLAFEN.ETFArbitrage.Resources
{
    /// <summary>
    /// The module's message texts, read by number. Their content is not in this program: each
    /// number gives an opaque token made from it, the same one each time.
    /// </summary>
    internal static class Messages
    {
        public static string GetString(int index)
        {
            return "MSG#" + index;
        }
    }
}
