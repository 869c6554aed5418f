using System;
using System.Text;
using alnonex.sm34;

namespace Bribebex.PTrade.Core
{
    public static class SM34Helper
    {
        /// <summary>
        /// Runs once, before the first encrypt or decrypt call.
        /// </summary>
        static SM34Helper()
        {
            CSm34.InitGMalgoEX();
        }

        public static string Encrypt(string plain, string key)
        {
            byte[] str;
            CSm34.SM4EncryptWithPaddingEX(plain, plain.Length, out str, key, key.Length);
            // Lowercase hex, two characters per byte. Decrypt expects exactly this form.
            return str.ToHexString();
        }

        /// <summary>
        /// cipher must be hex as produced by Encrypt. The result is decoded as UTF-8 using the
        /// returned length.
        /// </summary>
        public static string Decrypt(string cipher, string key)
        {
            var str = cipher.ToBuffer();
            byte[] result;
            int resultLen;
            CSm34.SM4DecryptWithPaddingEX(str, str.Length, out result, out resultLen, key, key.Length);
            return Encoding.UTF8.GetString(result, 0, resultLen);
        }

        private static string ToHexString(this byte[] buffer)
        {
            var sb = new StringBuilder();
            foreach (var b in buffer)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        private static byte[] ToBuffer(this string hex)
        {
            // Reads pairs of characters; an odd trailing character is ignored. Non-hex characters
            // throw FormatException.
            var len = hex.Length / 2;
            var buffer = new byte[len];
            for (var i = 0; i < len; i++)
            {
                buffer[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return buffer;
        }

        /// <summary>
        /// Same cipher as Encrypt, but Base64 text instead of hex. Decrypt cannot read this output.
        /// </summary>
        public static string EncryptBase64(string plain, string key)
        {
            byte[] cipher;
            CSm34.SM4EncryptWithPaddingEX(plain, plain.Length, out cipher, key, key.Length);
            return Convert.ToBase64String(cipher);
        }
    }
}
