using System.Collections.Generic;
using System.Text;

namespace QUABERIX.Common.Models
{
    /// <summary>
    /// Pinyin initials of Chinese text, read from the GB2312 code of each character; other
    /// characters are kept as they are (letters upper-cased).
    /// </summary>
    public static class PinYin
    {
        // First GB2312 code (area * 100 + position) of each initial, and the initial.
        private static readonly int[] Codes = { 1601, 1637, 1833, 2078, 2274, 2302, 2433, 2594, 2787, 3106, 3212, 3472, 3635, 3722, 3730, 3858, 4027, 4086, 4390, 4558, 4684, 4925, 5249 };
        private static readonly char[] Letters = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'W', 'X', 'Y', 'Z' };

        /// <summary>Returns the initials of the text, e.g. "演示股票" gives "YSGP".</summary>
        public static List<string> GetFirstPinyin(string text)
        {
            var result = new StringBuilder();
            if (!string.IsNullOrEmpty(text))
            {
                Encoding gb2312 = Encoding.GetEncoding("GB2312");
                foreach (char c in text)
                    result.Append(GetInitial(c, gb2312));
            }
            return new List<string> { result.ToString() };
        }

        private static char GetInitial(char c, Encoding gb2312)
        {
            if (c < 0x80)
                return char.ToUpperInvariant(c);
            byte[] bytes = gb2312.GetBytes(c.ToString());
            if (bytes.Length != 2)
                return c;
            int code = (bytes[0] - 160) * 100 + (bytes[1] - 160);
            if (code < Codes[0] || code >= 5590)
                return c;
            for (int i = Codes.Length - 1; i >= 0; i--)
            {
                if (code >= Codes[i])
                    return Letters[i];
            }
            return c;
        }
    }
}
