using System;
using System.Linq;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // 018's screens compare a quote's market with the names that the quote adapter gives (the exchange MIC), on a quote
    // published to the H5 stand-in and read back as the screen reads it. (The fast trade's position filter and the algo
    // basket's import run in WPF plug-ins, whose classes Mono cannot load.)
    public class QuoteMarketNameTests
    {
        // The multi-strategy condition sheet offers, for the code picked, the strategies whose markets hold the quote's
        // market (MultiStrategyConditionSheetSetViewModel: StrategyListAll.Where(CheckMarketCode)); the list starts from the
        // templates of every strategy type.
        [Fact]
        public void TheMultiStrategySheetOffersStrategiesForAStockOfEitherExchange()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                LoginQuoteTests.StandIn(0).Publish(LoginQuoteTests.Quote("000111", "XSHE", 9));
                LoginQuoteTests.StandIn(0).Publish(LoginQuoteTests.Quote("600111", "XSHG", 20));
                var all = Enum.GetValues(typeof(StrategyType)).Cast<StrategyType>().Select(MultiStrategyTradeService.GetTemplateStrategy).Where(s => s != null).ToList();

                foreach (var (code, market) in new[] { ("000111", "SZ"), ("600111", "SH") })
                    Assert.Contains(all, s => s.CheckMarketCode(QuoteHelper.GetSnapshot(code, market).MarketCode));
            });
        }
    }
}
