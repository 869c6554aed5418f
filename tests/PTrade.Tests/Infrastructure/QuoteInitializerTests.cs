using Bribebex.PBOXFAST.Infrastructure.Quotes;
using QUABERIX.Core;
using Xunit;

namespace PTrade.Tests.Infrastructure
{
    // The login sets up the quote configuration once: providers registered, market names known.
    public class QuoteInitializerTests
    {
        [Fact]
        public void InitializeRegistersTheConfigurationOnceAndNamesTheMarkets()
        {
            BackTesting.ShippedDefaultConfiguration.Ensure();
            QuoteInitializer.Initialize();
            QuoteInitializer.Initialize();

            Assert.NotNull(QuaberixContext.ConfigurationManager.GetConfigurationProvider<PluginConfigurationType>());
            Assert.NotNull(QuaberixContext.ConfigurationManager.GetConfigurationProvider<ComponentConfigurationType>());
            Assert.Null(QuaberixContext.ConfigurationManager.GetConfigurationProvider<PluginConfigurationType>().GetConfig<string>("QuoteBoardCategory"));
            Assert.Equal("港交所_主板", QuoteInitializer.GetMarketTypeNameByCode("hkex"));
            Assert.Equal(string.Empty, QuoteInitializer.GetMarketTypeNameByCode("HKEX"));
        }
    }
}
