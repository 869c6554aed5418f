/*
 * Two string helpers. One turns '#' and '%' markers into bracket or brace pairs. The other swaps
 * any source containing "now" for the current local time, formatted by the mask.
 */
using TORREBEX.WPF.Core;
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class AlgoUtil
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertDateTimeMask(string source, bool squareBrackets = false)
        {
            // '#' opens and '%' closes; squareBrackets picks square brackets, otherwise braces.
            if (squareBrackets)
                return source.Replace("#", "[").Replace("%", "]");
            return source.Replace("#", "{").Replace("%", "}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertDateTime(string source, string mask)
        {
            // The match is case-sensitive and can fall anywhere in the string, so "snow" also
            // yields the time; any other source comes back unchanged.
            if (source.Contains("now"))
                return DateTime.Now.ToString(mask);
            return source;
        }
    }
}
