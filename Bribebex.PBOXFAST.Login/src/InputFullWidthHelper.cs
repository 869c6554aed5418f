using System.Linq;
using System.Text;

namespace Bribebex.PBOXFAST.Login
{
    /// <summary>
    /// Full-width input (the ideographic space and the full-width forms of ASCII) folded to half-width.
    /// </summary>
    public static class InputFullWidthHelper
    {
        public static bool IsContainsFullWidthChars(string text)
        {
            return !string.IsNullOrEmpty(text) && text.Any(IsFullWidth);
        }

        public static string ConvertToHalfWidth(string text)
        {
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                sb.Append(c == '\u3000' ? ' ' : IsFullWidth(c) ? (char)(c - 0xFEE0) : c);
            }
            return sb.ToString();
        }

        private static bool IsFullWidth(char c)
        {
            return c == '\u3000' || (c >= '\uFF01' && c <= '\uFF5E');
        }
    }
}
