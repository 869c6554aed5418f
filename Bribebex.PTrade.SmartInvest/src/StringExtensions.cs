/*
 * Small extension helpers for formatting, joining, blank checks and MD5 hashing; RequestHelper
 * relies on Fill and IsEmpty to build parameter strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Bribebex.PTrade.SmartInvest
{
    public static class StringExtensions
    {
        public static string Fill(this string format, params object[] args)
        {
            // Throws FormatException when the format references more arguments than supplied.
            return string.Format(format, args);
        }
        public static string Join<T>(this IEnumerable<T> enumerable, string separator)
        {
            return string.Join(separator, enumerable);
        }
        public static bool IsEmpty(this string line)
        {
            return string.IsNullOrWhiteSpace(line);
        }
        public static string GetMd5Hash(this string input)
        {
            using (var md5Hasher = new MD5CryptoServiceProvider())
            {
                byte[] textToHash = System.Text.Encoding.UTF8.GetBytes(input);
                textToHash = md5Hasher.ComputeHash(textToHash);
                // Hex of the 16-byte digest with dashes removed and lowercased, so "0A-1B" becomes
                // "0a1b"; the result is 32 characters.
                return BitConverter.ToString(textToHash).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
