using System;
using System.IO;
using QUABERIX.Adapter.Information;
using QUABERIX.Core;
using Xunit;

namespace PTrade.Tests.Information
{
    /// <summary>The adapter configuration file and the context that creates the adapter it names.</summary>
    [Collection("Information adapter")]
    public class InfoAdapterConfigTests
    {
        [Fact]
        public void TheFileGivesTheAdapterClassAndItsSettings()
        {
            var config = InfoAdapterConfig.Load(InformationConfig.Write("Some.Assembly", "Some.Assembly.Adapter", "domain", "http://127.0.0.1:1", "client_id", "c1"));

            Assert.Equal("Some.Assembly", config.InformationAdapter.Assembly);
            Assert.Equal("Some.Assembly.Adapter", config.InformationAdapter.ClassName);
            Assert.Equal(new[] { "domain=http://127.0.0.1:1", "client_id=c1" }, config.InformationAdapter.CustomData.ConvertAll(c => c.Key + "=" + c.Value));
        }

        [Fact]
        public void AMissingOrBrokenFileIsRefused()
        {
            Assert.Throws<FileNotFoundException>(() => InfoAdapterConfig.Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml")));

            string broken = Path.GetTempFileName();
            File.WriteAllText(broken, "<InfoAdapterConfig><Adapter Name=\"x\"></InfoAdapterConfig>");
            Assert.Throws<InvalidOperationException>(() => InfoAdapterConfig.Load(broken));
        }

        [Fact]
        public void NoConfigurationLeavesNoAdapterAndAnUnknownClassIsRefused()
        {
            QuaberixContext.InitInformationAdapter(null);
            Assert.Null(QuaberixContext.InformationAdapter);

            var unknown = InfoAdapterConfig.Load(InformationConfig.Write("QUABERIX.Adapter.Information", "QUABERIX.Adapter.Information.NoSuchAdapter"));
            Assert.Throws<TypeLoadException>(() => QuaberixContext.InitInformationAdapter(unknown));
            Assert.Null(QuaberixContext.InformationAdapter);
        }
    }
}
