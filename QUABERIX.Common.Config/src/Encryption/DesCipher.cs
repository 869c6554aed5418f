/*
 * Encrypts and decrypts strings with DES through one shared provider. Text goes in as UTF-8,
 * passes through a CryptoStream in write mode into a MemoryStream, and comes out Base64-encoded;
 * Decrypt runs the same path in reverse. The key arrives Base64-encoded on each call while the IV
 * is a fixed Base64 constant, so equal text with an equal key always yields equal ciphertext.
 */
using System;
using System.Linq;
using System.Text;

namespace Encryption
{
    internal class DesCipher : IDisposable
    {
        /// <summary>
        /// Shared instance used by both file providers; its provider lives until Dispose is called.
        /// </summary>
        internal static DesCipher Instance = new DesCipher();
        private System.Security.Cryptography.SymmetricAlgorithm _algorithm;

        public DesCipher()
        {
            _algorithm = new System.Security.Cryptography.DESCryptoServiceProvider();
        }

        internal string Encrypt(string value, string key)
        {
            System.Security.Cryptography.ICryptoTransform transform;
            // The key must decode to the 8 bytes DES takes, or CreateEncryptor throws; mode and
            // padding are the provider's defaults.
            transform = _algorithm.CreateEncryptor(System.Convert.FromBase64String(key), System.Convert.FromBase64String("gJ/UryBg36Y="));

            System.Security.Cryptography.CryptoStream cryptoStream;
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(value);
            System.IO.MemoryStream outputStream = new System.IO.MemoryStream();
            cryptoStream = new System.Security.Cryptography.CryptoStream(outputStream, transform, System.Security.Cryptography.CryptoStreamMode.Write);
            cryptoStream.Write(inputBytes, 0, inputBytes.Length);
            // Writes the padded final block; without it the output would lack its last block and
            // Decrypt would fail on it.
            cryptoStream.FlushFinalBlock();
            cryptoStream.Close();
            string result = System.Convert.ToBase64String(outputStream.ToArray());
            cryptoStream.Dispose();
            outputStream.Dispose();
            transform.Dispose();
            return result;
        }

        internal string Decrypt(string value, string key)
        {
            System.Security.Cryptography.ICryptoTransform transform;
            transform = _algorithm.CreateDecryptor(System.Convert.FromBase64String(key), System.Convert.FromBase64String("gJ/UryBg36Y="));

            System.IO.MemoryStream outputStream;
            // value must be Base64 produced by Encrypt with the same key; other input or another
            // key normally throws a CryptographicException when the final block is flushed.
            byte[] inputBytes = System.Convert.FromBase64String(value);
            outputStream = new System.IO.MemoryStream();
            System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(outputStream, transform, System.Security.Cryptography.CryptoStreamMode.Write);
            try
            {
                cryptoStream.Write(inputBytes, 0, inputBytes.Length);
                cryptoStream.FlushFinalBlock();
                cryptoStream.Close();
                string result = System.Text.Encoding.UTF8.GetString(outputStream.ToArray());
                return result;
            }
            finally
            {
                try
                {
                    cryptoStream.Dispose();
                }
                finally
                {
                    outputStream.Dispose();
                    transform.Dispose();
                }
            }
        }
        public void Dispose()
        {
            _algorithm.Dispose();
        }
    }
}
