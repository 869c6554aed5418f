/*
 * Extension helpers that convert decimals and strings into the numeric and date values used when
 * building result details.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace ValueConversions
{
    internal static class SupplementMethods
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DecimalToDouble(this decimal o) => System.Convert.ToDouble(o);

        /// <summary>
        /// Convert.ToInt64 rounds to the nearest value with ties going to even, so 2.5 gives 2 and
        /// 3.5 gives 4. Values out of range throw OverflowException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long DecimalToLong(this decimal o) => System.Convert.ToInt64(o);

        /// <summary>
        /// Throws FormatException when the text does not exactly match the format read from
        /// StringTable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.DateTime ParseTradeDate(this string o) => DateTime.ParseExact(o, StringTable.GetString(0), CultureInfo.InvariantCulture);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ToDoubleOrZero(this string o)
        {
            double value = 0;
            // Parses with the current culture. Null or unparseable text gives 0.
            if (double.TryParse(o, out value))
            {
                return value;
            }
            return 0;
        }
    }
}
