namespace Messages
{
    /// <summary>
    /// Hidden error texts, looked up by number; each number gives the same opaque token.
    /// </summary>
    internal static class ErrorText
    {
        internal static string Get(int id)
        {
            return "ErrorText#" + id;
        }

        internal static string GetText(int id)
        {
            return Get(id);
        }
    }
}
