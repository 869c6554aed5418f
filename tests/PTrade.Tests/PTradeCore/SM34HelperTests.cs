using System;
using Bribebex.PTrade.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // Quantization logins send the user name and password SM4-encrypted as lower-case hex.
    public class SM34HelperTests
    {
        [Fact]
        public void HexCipherTextDecryptsBackAndMatchesTheBase64Form()
        {
            var hex = SM34Helper.Encrypt("trader01", "P-BOX-KEY");

            Assert.Matches("^[0-9a-f]+$", hex);
            Assert.Equal("trader01", SM34Helper.Decrypt(hex, "P-BOX-KEY"));
            Assert.Equal(hex, BitConverter.ToString(Convert.FromBase64String(SM34Helper.EncryptBase64("trader01", "P-BOX-KEY"))).Replace("-", "").ToLowerInvariant());
        }
    }
}
