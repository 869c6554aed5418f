using System.Collections.Generic;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Texts shown to the user, by key; a key with no text is shown as itself.
    /// </summary>
    internal static class LangProvider
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "NOT_SUPPORT_CREDIT", "该柜台不支持信用业务" },
        };

        public static string Str(string key)
        {
            string text;
            return Texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
