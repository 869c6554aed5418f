using System;
using System.IO;
using Bribebex.License;
using Xunit;

namespace PTrade.Tests.License
{
    public class LicenseTests
    {
        [Fact]
        public void AFileThatIsNotAValidLicenceIsRefused()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "<License><CompanyName>Test</CompanyName><ValidDate>20991231</ValidDate></License>");
                Assert.ThrowsAny<Exception>(() => Bribebex.License.License.Load(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SavedPasswordsDecryptToWhatWasEncrypted()
        {
            var cipher = LicenseHelper.Encrypt("交易密码123");
            Assert.NotEqual("交易密码123", cipher);
            Assert.Equal("交易密码123", LicenseHelper.Decrypt(cipher));
        }
    }
}
