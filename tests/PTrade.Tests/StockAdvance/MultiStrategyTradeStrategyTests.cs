using System.Linq;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// The multi-strategy screen feeds each quote of a monitored stock to its strategy's Verify and
    /// places the order when it returns true.
    /// </summary>
    public class MultiStrategyTradeStrategyTests
    {
        private static QuoteSnapshot Quote(decimal last, decimal changePct = 0)
        {
            return new QuoteSnapshot { ProdCode = "600000", MarketCode = "SH", LastPrice = last, ChangePct = changePct };
        }

        private static bool[] Feed(IStrategy strategy, params QuoteSnapshot[] quotes)
        {
            return quotes.Select(strategy.Verify).ToArray();
        }

        [Fact]
        public void SellAtFixedPriceFiresWhenThePriceTurnsDownAfterReachingTheFixedPrice()
        {
            var strategy = new SellAtFixedPriceStrategy { FixedPrice = 10, SwerveDecliningPercent = 1 };

            // Below the fixed price it waits; above it, it follows the high until the price falls 1%
            // from it (10.6 * 0.99 = 10.494).
            Assert.Equal(new[] { false, false, false, true }, Feed(strategy, Quote(9.5m), Quote(10.5m), Quote(10.6m), Quote(10.49m)));
        }

        [Fact]
        public void BuyAtFixedPriceFiresWhenThePriceTurnsUpFromItsLow()
        {
            var strategy = new BuyAtFixedPriceStrategy { FixedPrice = 10, SwerveFloatingPercent = 1 };

            // Opening under the fixed price it follows the low (9.7) until the price rises 1% above it.
            Assert.Equal(new[] { false, false, true }, Feed(strategy, Quote(9.8m), Quote(9.7m), Quote(9.8m)));
        }

        [Fact]
        public void TheFixedPriceStrategiesIgnoreAQuoteWithNoLastPrice()
        {
            var buy = new BuyAtFixedPriceStrategy { FixedPrice = 10, SwerveFloatingPercent = 1 };
            var sell = new SellAtFixedPriceStrategy { FixedPrice = 10, SwerveDecliningPercent = 1 };

            // A zero price, as before the first trade, is no low to turn up from nor a fall from the high.
            Assert.Equal(new[] { false, false }, Feed(buy, Quote(9.8m), Quote(0m)));
            Assert.Equal(new[] { false, false }, Feed(sell, Quote(10.5m), Quote(0m)));
        }

        [Fact]
        public void SellAtPercentageFiresOnTheTurnAfterTheRiseReachesThePercentage()
        {
            var strategy = new SellAtPercentageStrategy { Percentage = 7, SwerveDecliningPercent = 1 };

            // A 5% rise is not enough; from 8% it follows the high (11) until a 1% fall (10.89).
            Assert.Equal(new[] { false, false, false, true },
                Feed(strategy, Quote(10.5m, 5), Quote(10.8m, 8), Quote(11m, 10), Quote(10.89m, 8.9m)));
        }

        [Fact]
        public void BuyAtNegativePercentageFiresOnTheTurnAfterTheFallReachesThePercentage()
        {
            var strategy = new BuyAtNegativePercentageStrategy { NegativePercentage = -7, SwerveFloatingPercent = 1 };

            // A 3% fall is not enough; from -8% it follows the low (9) until a 1% rise (9.09).
            Assert.Equal(new[] { false, false, false, true },
                Feed(strategy, Quote(9.7m, -3), Quote(9.2m, -8), Quote(9m, -10), Quote(9.09m, -9.1m)));
        }

        [Fact]
        public void BuyAtLimitUpFiresNearTheLimitUpPrice()
        {
            var strategy = new BuyAtLimitUpStrategy { UpPricePercent = 99 };
            var quote = Quote(10.8m);
            quote.UpPrice = 11m;

            // 99% of 11 is 10.89.
            Assert.False(strategy.Verify(quote));
            quote.LastPrice = 10.9m;
            Assert.True(strategy.Verify(quote));
        }

        [Fact]
        public void BuyAtLimitUpRaisesTheGrowthAndStarBoardsByTenPoints()
        {
            var strategy = new BuyAtLimitUpStrategy { EnableStrategy2 = true, BusinessBalance = 0 };
            QuoteSnapshot Board(string code, string market, decimal last, decimal total) =>
                new QuoteSnapshot { ProdCode = code, MarketCode = market, PreClose = 100, OpenPrice = 105, UpPrice = 120, LastPrice = last, TotalBalance = total };

            // 115 passes the main board's 109.5% of the previous close, not the 20% boards' 119.5%.
            Assert.Equal(new[] { false, false, true },
                Feed(strategy, Board("300750", "XSHE", 115, 1000), Board("688981", "XSHG", 115, 2000), Board("300750", "XSHE", 119.6m, 3000)));
        }

        [Fact]
        public void BuyAtMA10StrategyTwoTakesNoZeroPriceAsItsLow()
        {
            var strategy = new BuyAtMA10Strategy { CheckStrategy2 = true, CheckStrategy2ReboundPercent = 1 };

            // A quote without a price yet is no buy; the low is 10, and 10.1 is the 1% rebound.
            Assert.Equal(new[] { false, false, true }, Feed(strategy, Quote(0m), Quote(10m), Quote(10.1m)));
        }

        [Fact]
        public void ResetStartsTheWatchAgain()
        {
            var strategy = new SellAtFixedPriceStrategy { FixedPrice = 10, SwerveDecliningPercent = 1 };
            Feed(strategy, Quote(11m), Quote(11.2m));

            strategy.Reset();

            // After the reset 10.1 is the new opening, so 11.08 is no longer a turn from 11.2.
            Assert.Equal(new[] { false, false }, Feed(strategy, Quote(10.1m), Quote(11.08m)));
        }
    }
}
