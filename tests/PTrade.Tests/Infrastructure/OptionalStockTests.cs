using System.IO;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Component.Quote;
using Xunit;

namespace PTrade.Tests.Infrastructure
{
    // At login the watchlist file is seeded when missing and loaded into the individual-stock groups.
    public class OptionalStockTests
    {
        [Fact]
        public void TheWatchlistIsSeededThenLoadedAsItStands()
        {
            string old = Directory.GetCurrentDirectory();
            string dir = Path.Combine(Path.GetTempPath(), "optional-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Directory.SetCurrentDirectory(dir);
                OptionalService.Instance.LoadOptionalStockData();
                Assert.Equal(new[] { "自选股" }, UserContext.IndividualManager.GetIndividualGroup());
                Assert.Empty(UserContext.IndividualManager.GetIndividualStock(""));

                File.WriteAllText("Settings/OptionalStock.xml", "<Settings><Alias Title=\"A\" QuoteCodes=\"600570.XSHG.ESA.M,000001.XSHE.ESA.M\" DataType=\"CODELIST\" /></Settings>");
                OptionalService.Instance.LoadOptionalStockData();
                var codes = UserContext.IndividualManager.GetIndividualStock("A");
                Assert.Equal(new[] { "600570", "000001" }, codes.ConvertAll(c => c.ProdCode));
                Assert.Equal("XSHG.ESA.M", codes[0].MarketCode);
            }
            finally
            {
                Directory.SetCurrentDirectory(old);
            }
        }
    }
}
