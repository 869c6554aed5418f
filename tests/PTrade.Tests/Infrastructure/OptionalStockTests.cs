using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using PTrade.Tests.Login;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Xunit;

namespace PTrade.Tests.Infrastructure
{
    // At login the watchlist file is seeded when missing and loaded into the individual-stock groups.
    public class OptionalStockTests
    {
        [Fact]
        public void TheWatchlistIsSeededLoadedAndWrittenBack()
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

                // Changes to a group are written back to the same file and raised to listeners.
                var moved = new List<string>();
                UserContext.IndividualManager.OnMoveIndividualStock += (group, direction, list) => moved.Add(group + direction + list.Single().ProdCode);
                UserContext.IndividualManager.SetIndividualAddMode(IndividualAddMode.AddToButtomList);
                UserContext.IndividualManager.AddIndividualStock(new List<QuoteCode> { new QuoteCode("600570", "XSHG.ESA.M"), new QuoteCode("510300", "XSHG.ESA.M") }, "A");
                UserContext.IndividualManager.MoveIndividualStock(new List<QuoteCode> { new QuoteCode("510300", "xshg.esa.m") }, 0, "A");
                UserContext.IndividualManager.RemoveIndividualStock("000001", "XSHE.ESA.M", "A");
                OptionalService.Instance.LoadOptionalStockData();
                Assert.Equal(new[] { "510300", "600570" }, UserContext.IndividualManager.GetIndividualStock("A").ConvertAll(c => c.ProdCode));
                Assert.Equal(new[] { "A0510300" }, moved);
            }
            finally
            {
                Directory.SetCurrentDirectory(old);
            }
        }

        // 025's RSI optional stocks (".SH" for XSHG) and WQuant pool (its snapshot's market) read a group code's Mic.
        [Fact]
        public void AGroupsLoadedAndAddedCodesCarryTheMicTheQuoteAdapterGives()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                LoginQuoteTests.StandIn(0).Publish(LoginQuoteTests.Quote("600570", "XSHG", 30.5));
                adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);
                string old = Directory.GetCurrentDirectory();
                string dir = Path.Combine(Path.GetTempPath(), "optional-" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(dir, "Settings"));
                try
                {
                    Directory.SetCurrentDirectory(dir);
                    File.WriteAllText("Settings/OptionalStock.xml", "<Settings><Alias Title=\"RSI可选股\" QuoteCodes=\"600570.XSHG.ESA.M\" DataType=\"CODELIST\" /></Settings>");
                    OptionalService.Instance.LoadOptionalStockData();
                    // RSI's file import names the market "2" (RSIOptionalStockViewModel.ImportOptionalStock).
                    UserContext.IndividualManager.AddIndividualStock(new List<QuoteCode> { new QuoteCode("000001", "2") }, "RSI可选股");
                    var codes = UserContext.IndividualManager.GetIndividualStock("RSI可选股");
                    Assert.Equal("XSHG", codes.Single(c => c.ProdCode == "600570").Mic);
                    Assert.Equal("XSHE", codes.Single(c => c.ProdCode == "000001").Mic);
                }
                finally
                {
                    Directory.SetCurrentDirectory(old);
                }
            });
        }
    }
}
