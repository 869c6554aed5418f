using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Encryption;
using QUABERIX.Common.Config;
using QUABERIX.Common.Config.Implement;
using Xunit;

namespace PTrade.Tests.BackTesting
{
    // QUABERIX.Common.Config: settings written to a file and read back by a new provider.
    public class ConfigProviderTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        public class Window
        {
            public string Title { get; set; }
            public int Width { get; set; }
        }

        [Fact]
        public void XmlSettingsAreWrittenAndReadBack()
        {
            var path = Path.Combine(dir, "Config", "Default.xml");
            var provider = new XmlFileConfigurationProvider { FilePath = path };
            provider.Initialize();
            provider.SetConfig("Theme", "Dark");
            provider.SetConfig("Window", new Window { Title = "回测", Width = 800 });
            provider.SetConfig("Theme", "Light");
            Assert.Throws<NotSupportedException>(() => provider.SetConfig("Map", new Dictionary<string, int>()));

            var reread = new XmlFileConfigurationProvider { FilePath = path };
            reread.Initialize();
            Assert.Equal("Light", reread.GetConfig<string>("Theme"));
            Assert.Equal(800, reread.GetConfig<Window>("Window").Width);
            Assert.True(reread.IsConfigExist("Window"));
            Assert.False(reread.IsConfigExist("Map"));
            Assert.Null(reread.GetConfig<string>("Missing"));

            File.WriteAllText(path, "not xml");
            var broken = new XmlFileConfigurationProvider { FilePath = path };
            broken.Initialize();
            Assert.False(broken.IsConfigExist("Theme"));
        }

        [Fact]
        public void JsonSettingsAreWrittenAndReadBack()
        {
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "settings.json");
            var provider = new JsonFileConfigurationProvider { FilePath = path };
            provider.Initialize();
            Assert.False(provider.IsConfigExist("Window"));
            provider.SetConfig("Window", new Window { Title = "回测", Width = 800 });

            var reread = new JsonFileConfigurationProvider { FilePath = path };
            reread.Initialize();
            Assert.Equal("回测", reread.GetConfig<Window>("Window").Title);
            Assert.Null(reread.GetConfig<Window>("Missing"));
            Assert.Throws<ArgumentException>(() => reread.SetConfig("Theme", "Dark"));
        }

        [Fact]
        public void ManagerKeepsOneProviderPerConfigurationType()
        {
            var manager = new ConfigurationManager();
            var provider = new XmlFileConfigurationProvider();
            manager.InitializeConfigurationProvider<DefaultConfigurationType>(provider);

            Assert.Same(provider, manager.GetDefaultConfigurationProvider());
            Assert.Throws<InvalidOperationException>(() => manager.InitializeConfigurationProvider<DefaultConfigurationType>(new XmlFileConfigurationProvider()));
        }

        [Fact]
        public void TextEncryptedWithTheKeyIsDecryptedOnlyWithIt()
        {
            var secret = DesCipher.Instance.Encrypt("口令 123", "szo8kyHzBss=");
            Assert.NotEqual("口令 123", secret);
            Assert.Equal("口令 123", DesCipher.Instance.Decrypt(secret, "szo8kyHzBss="));
            Assert.ThrowsAny<CryptographicException>(() => DesCipher.Instance.Decrypt(secret, Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })));
        }
    }
}
