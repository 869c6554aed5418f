// Stand-in for the vendor's SM4 cipher library: SM4 in ECB mode with PKCS7 padding, done by BouncyCastle.
using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace alnonex.sm34
{
    /// <summary>
    /// SM4 encryption of text under a text key. The key's UTF-8 bytes are cut or zero-padded to the
    /// cipher's 16 bytes; the text is taken as UTF-8. Calls return 0 on success.
    /// </summary>
    public static class CSm34
    {
        public static int InitGMalgoEX()
        {
            return 0;
        }

        public static int SM4EncryptWithPaddingEX(string plain, int plainLength, out byte[] cipher, string key, int keyLength)
        {
            cipher = Run(true, Encoding.UTF8.GetBytes(plain), key);
            return 0;
        }

        public static int SM4DecryptWithPaddingEX(byte[] cipher, int cipherLength, out byte[] plain, out int plainLength, string key, int keyLength)
        {
            var input = new byte[cipherLength];
            Array.Copy(cipher, input, cipherLength);
            plain = Run(false, input, key);
            plainLength = plain.Length;
            return 0;
        }

        private static byte[] Run(bool encrypt, byte[] input, string key)
        {
            var keyBytes = new byte[16];
            var given = Encoding.UTF8.GetBytes(key ?? string.Empty);
            Array.Copy(given, keyBytes, Math.Min(given.Length, keyBytes.Length));
            var cipher = new PaddedBufferedBlockCipher(new SM4Engine(), new Pkcs7Padding());
            cipher.Init(encrypt, new KeyParameter(keyBytes));
            return cipher.DoFinal(input);
        }
    }
}
