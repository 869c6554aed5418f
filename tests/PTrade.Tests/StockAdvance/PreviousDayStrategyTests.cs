using System.Linq;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// Multi-strategy screen: the strategies that measure today against the low or high of the days
    /// before place no order while those days' bars cannot be had, and ask again on the next quote.
    /// </summary>
    public class PreviousDayStrategyTests
    {
        [Fact]
        public void NoOrderWhileThePreviousDaysBarIsMissing()
        {
            var strategies = new IStrategy[]
            {
                new BuyAtLowOfOneBeforeTStrategy(), new BuyAtLowOfTwoBeforeTStrategy(),
                new SellAtHighOfOneBeforeTStrategy(), new SellAtHighOfTwoBeforeTStrategy(),
            };
            var quotes = new[] { 10m, 9m, 9.5m, 11m, 10m }
                .Select(p => new QuoteSnapshot { ProdCode = "600000", MarketCode = "SH", MarketDate = 20240304, LastPrice = p })
                .ToArray();

            Assert.All(strategies, s => Assert.DoesNotContain(true, quotes.Select(s.Verify)));
        }
    }
}
