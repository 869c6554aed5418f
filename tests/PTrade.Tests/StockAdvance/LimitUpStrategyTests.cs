using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// The multi-strategy screen feeds each quote of a monitored stock to its strategy's Verify; a
    /// true answer places the sell order. These strategies judge the quote alone (the previous
    /// close's limit-up check, which asks the quote server, is off by default).
    /// </summary>
    public class LimitUpStrategyTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        private static BidOfferInfo Level(decimal price, long amount)
        {
            return new BidOfferInfo { Price = price, Amount = amount };
        }

        // A quote at the given time; offers empty (price and amount 0) means the price is sealed at
        // the limit.
        private static QuoteSnapshot Quote(string time, decimal last, bool sealedAtLimit = false, long bidLots = 0)
        {
            return new QuoteSnapshot
            {
                ProdCode = "600000",
                MarketCode = "SH",
                Name = "沪市示例",
                DataTime = Day.Add(TimeSpan.Parse(time)),
                LastPrice = last,
                PreClose = 9.09m,
                UpPrice = 10m,
                SharesPerHand = 100,
                BidInfos = new List<BidOfferInfo> { Level(last - (sealedAtLimit ? 0 : 0.01m), bidLots) },
                OfferInfos = new List<BidOfferInfo> { sealedAtLimit ? Level(0, 0) : Level(last + 0.01m, 50) },
            };
        }

        [Fact]
        public void SellAtLimitUpOpenSellsWhenTheLimitOpensAfterItWasTouched()
        {
            var strategy = new SellAtLimitUpOpenStrategy();
            var log = new List<string>();
            strategy.LogAction = log.Add;

            var answers = new[]
            {
                Quote("09:25:00", 9.8m),                                      // before 09:30: never
                Quote("10:00:00", 9.8m),                                      // limit never touched
                Quote("10:01:00", 10m, sealedAtLimit: true, bidLots: 10000),  // sealed with 1000万 of bids ≥ 500万
                Quote("10:02:00", 9.99m),                                     // opened to 99.9% of the limit
            }.Select(strategy.Verify).ToArray();

            Assert.Equal(new[] { false, false, false, true }, answers);
        }

        [Fact]
        public void SellAtLimitUpOpenSellsASealedLimitWhoseBidsFallUnderTheSetBalance()
        {
            var strategy = new SellAtLimitUpOpenStrategy { ClosureBalance = 500 };

            // 2000 lots × 100 shares × 10.00 = 200万 < 500万.
            Assert.True(strategy.Verify(Quote("10:01:00", 10m, sealedAtLimit: true, bidLots: 2000)));
        }

        [Fact]
        public void SellAtLimitUpOpenWaitsWhileThePriceStaysAboveTheSetShareOfTheLimit()
        {
            var strategy = new SellAtLimitUpOpenStrategy { UpPricePercentToLastPrice = 99 };

            Assert.False(strategy.Verify(Quote("10:01:00", 10m, sealedAtLimit: true, bidLots: 10000)));
            // 9.95 is above 99% of 10.00, so it still waits; 9.90 sells.
            Assert.False(strategy.Verify(Quote("10:02:00", 9.95m)));
            Assert.True(strategy.Verify(Quote("10:03:00", 9.9m)));

            // After the order the watch starts again, so the limit must be touched anew.
            strategy.Reset();
            Assert.False(strategy.Verify(Quote("10:04:00", 9.9m)));
        }

        [Fact]
        public void SellAtLastPriceLessThenPreCloseSellsAtOrBelowThePreviousClose()
        {
            var strategy = new SellAtLastPriceLessThenPreCloseStrategy();
            var log = new List<string>();
            strategy.LogAction = log.Add;

            Assert.False(strategy.Verify(Quote("10:00:00", 9.1m)));
            Assert.True(strategy.Verify(Quote("10:01:00", 9.09m)));
            Assert.True(strategy.Verify(Quote("10:02:00", 8.5m)));
            Assert.Equal(3, log.Count);
        }
    }
}
