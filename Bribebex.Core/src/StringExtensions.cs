using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Bribebex.Core {
    public static class StringExtensions {
        /// <summary>
        /// Fills the specified format.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">The arguments.</param>
        /// <returns></returns>
        public static string Fill(this string format, params object[] args) {
            // Throws FormatException when the format references an index beyond args, for example
            // "{1}" with one argument.
            return string.Format(format, args);
        }

        /// <summary>
        /// Equivalent to the join function of Python.
        /// </summary>
        /// <typeparam name="T">All types.</typeparam>
        /// <param name="enumerable">The original array.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>Mixed array.</returns>
        public static string Join<T>(this IEnumerable<T> enumerable, string separator) {
            // Null elements are written as empty strings. For example, {1, null, 3} joined with
            // "," gives "1,,3".
            return string.Join(separator, enumerable);
        }

        /// <summary>
        /// Indicates whether this instance is empty string.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns>
        ///   <c>true</c> if this instance is empty string; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEmpty(this string line) {
            // Returns true for null, for "", and for whitespace-only strings such as "  ".
            return string.IsNullOrWhiteSpace(line);
        }

        /// <summary>
        /// Gets the MD5 hash form.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>MD5 hash.</returns>
        public static string GetMd5Hash(this string input) {
            using (var md5 = new MD5CryptoServiceProvider()) {
                // Hashes the UTF-8 bytes, so the same text always gives the same hash across machines.
                // A null input throws.
                var bytes   = Encoding.UTF8.GetBytes(input);
                var hash    = md5.ComputeHash(bytes);
                // Produces 32 lowercase hex characters: 16 bytes, each written as two digits, with the
                // dashes removed.
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
