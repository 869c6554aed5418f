using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// Multi-strategy screen: buying on the rebound after a limit-up opens, and selling when a rise
    /// slips back off its high.
    /// </summary>
    public class SwerveAndPulseStrategyTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        private static QuoteSnapshot Quote(string time, decimal last)
        {
            bool sealedAtLimit = last == 10m;
            return new QuoteSnapshot
            {
                ProdCode = "600000",
                MarketCode = "SH",
                Name = "沪市示例",
                DataTime = Day.Add(TimeSpan.Parse(time)),
                OpenPrice = 9.5m,
                HighPrice = 10m,
                LastPrice = last,
                PreClose = 9.09m,
                UpPrice = 10m,
                BidInfos = new List<BidOfferInfo> { new BidOfferInfo { Price = last - 0.01m, Amount = 100 } },
                OfferInfos = new List<BidOfferInfo> { sealedAtLimit ? new BidOfferInfo() : new BidOfferInfo { Price = last + 0.01m, Amount = 50 } },
            };
        }

        [Fact]
        public void BuyAtSwerveOfLimitUpOpenBuysTheReboundFromTheLowAfterTheLimitOpened()
        {
            var strategy = new BuyAtSwerveOfLimitUpOpenStrategy();

            var answers = new[]
            {
                Quote("10:00:00", 10m),    // sealed at the limit
                Quote("10:02:00", 9.94m),  // opened after 120 s; low 9.94 is under 99.5% of the limit
                Quote("10:03:00", 9.96m),  // not yet 0.3% above the low (9.9698)
                Quote("10:04:00", 9.98m),  // rebound
            }.Select(strategy.Verify).ToArray();

            Assert.Equal(new[] { false, false, false, true }, answers);
        }

        [Fact]
        public void SellAtOneMinutePulseSellsWhenARiseSlipsOffItsHigh()
        {
            var strategy = new SellAtOneMinutePulseStrategy();

            // After rising to 9.95 the price falls more than 0.05% (under 9.945).
            var answers = new[] { Quote("10:00:00", 9.9m), Quote("10:00:10", 9.95m), Quote("10:00:20", 9.94m) }.Select(strategy.Verify).ToArray();

            Assert.Equal(new[] { false, false, true }, answers);
        }
    }
}
