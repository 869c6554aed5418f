using System.IO;
using Bribebex.Core;
using Xunit;

namespace PTrade.Tests.Core
{
    // Settings are kept as nested items addressed by slash-separated paths.
    public class ConfigTests
    {
        [Fact]
        public void ItemsSavedUnderAPathAreReadBack()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var path = Path.Combine(dir, "config.xml");
            try
            {
                var config = new Config();
                config.SetItem("Trade/Entrust/Confirm", true);
                config.GetItem("Trade/Entrust").SetAttribute("color", "red");
                config.Save(path);

                var loaded = Config.Open(path);
                Assert.Equal("True", loaded.GetItem("Trade/Entrust/Confirm").Value);
                Assert.Equal("red", loaded.GetItem("Trade/Entrust").GetAttribute("color"));
                Assert.False(loaded.HasItem("Trade/Missing"));
                Assert.Null(loaded.GetItem("Trade/Missing"));
                Assert.Empty(Config.Open(Path.Combine(dir, "none.xml")).Modules);

                File.WriteAllText(path, "not xml");
                Assert.Throws<InvalidDataException>(() => Config.Open(path));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
