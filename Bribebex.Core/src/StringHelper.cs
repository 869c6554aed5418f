using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Bribebex.Core {
    /// <summary>
    /// Checks on the form of address, port and URL text, and text clean-up.
    /// </summary>
    public static class StringHelper {
        private static readonly Regex IPv4Regex = new Regex(@"^((25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)$");
        private static readonly Regex MacRegex = new Regex(@"^[0-9A-Fa-f]{2}([-:])([0-9A-Fa-f]{2}\1){4}[0-9A-Fa-f]{2}$");
        private static readonly Regex DomainRegex = new Regex(@"^(?=.{1,253}$)([A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?\.)+[A-Za-z]{2,63}$");

        /// <summary>
        /// True for a dotted IPv4 address such as "192.168.1.10".
        /// </summary>
        public static bool IsIP(this string text) {
            return text != null && IPv4Regex.IsMatch(text);
        }

        /// <summary>
        /// True for a MAC address of six hex pairs split by '-' or ':', such as "00-1A-2B-3C-4D-5E".
        /// </summary>
        public static bool IsMAC(this string text) {
            return text != null && MacRegex.IsMatch(text);
        }

        public static bool IsIPv6(this string text) {
            return text != null && text.Contains(":") && IPAddress.TryParse(text, out var address) && address.AddressFamily == AddressFamily.InterNetworkV6;
        }

        /// <summary>
        /// True for a host name with a top-level domain, such as "trade.example.com".
        /// </summary>
        public static bool IsDomain(this string text) {
            return text != null && DomainRegex.IsMatch(text);
        }

        /// <summary>
        /// True for a whole number from 1 to 65535.
        /// </summary>
        public static bool IsPort(this string text) {
            return int.TryParse(text, out var port) && port > 0 && port <= 65535 && port.ToString() == text;
        }

        /// <summary>
        /// True for an absolute http or https address.
        /// </summary>
        public static bool IsUrl(this string text) {
            return Uri.TryCreate(text?.Trim(), UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Drops control and format characters (such as a zero-width space or a stray carriage
        /// return) but keeps tabs, which separate the columns of pasted text.
        /// </summary>
        public static void RemoveSpecialCharacters(string text, out string result) {
            result = text == null ? null : Regex.Replace(text, @"[\p{Cc}\p{Cf}-[\t]]", string.Empty);
        }
    }
}
