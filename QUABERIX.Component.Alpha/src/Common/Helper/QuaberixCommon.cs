using System;
using System.Globalization;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    /// Conversions of the server's date fields.
    /// </summary>
    public static class QuaberixCommon
    {
        private static readonly string[] Formats = { "yyyyMMdd", "yyyy-MM-dd", "yyyyMMddHHmmss", "yyyy-MM-dd HH:mm:ss", "yyyy/MM/dd" };

        /// <summary>
        /// Reads a server date such as "20200131" (also "2020-01-31"); empty or unreadable text gives
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime HsDateConvertoDate(this string date)
        {
            DateTime result;
            if (!string.IsNullOrWhiteSpace(date)
                && DateTime.TryParseExact(date.Trim(), Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            return DateTime.MinValue;
        }
    }
}
