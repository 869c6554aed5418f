using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// The multi-strategy screen's "buy when the limit-up comes back" strategy: it buys on the second
    /// limit-up of the day, once the first lasted long enough and enough turnover came in since the
    /// last quote.
    /// </summary>
    public class BuyAtLimitUpBackStrategyTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        private static QuoteSnapshot Quote(string time, decimal last, decimal totalBalance)
        {
            bool sealedAtLimit = last == 10m;
            return new QuoteSnapshot
            {
                ProdCode = "600000",
                MarketCode = "SH",
                Name = "沪市示例",
                DataTime = Day.Add(TimeSpan.Parse(time)),
                OpenPrice = 9.5m,
                LastPrice = last,
                PreClose = 9.09m,
                UpPrice = 10m,
                TotalBalance = totalBalance,
                BidInfos = new List<BidOfferInfo> { new BidOfferInfo { Price = last - 0.01m, Amount = 100 } },
                OfferInfos = new List<BidOfferInfo> { sealedAtLimit ? new BidOfferInfo() : new BidOfferInfo { Price = last + 0.01m, Amount = 50 } },
            };
        }

        [Fact]
        public void BuysWhenTheLimitUpReturnsWithEnoughTurnover()
        {
            var strategy = new BuyAtLimitUpBackStrategy();

            var answers = new[]
            {
                Quote("10:00:00", 10m, 1000000),    // first limit-up
                Quote("10:02:00", 9.9m, 10000000),  // opened after 120 s (> 60 s), only one limit-up so far
                Quote("10:05:00", 10m, 16000000),   // back at the limit with 600万 traded since (> 500万)
            }.Select(strategy.Verify).ToArray();

            Assert.Equal(new[] { false, false, true }, answers);
        }

        [Fact]
        public void AStockThatOpensAtTheLimitIsIgnored()
        {
            var strategy = new BuyAtLimitUpBackStrategy();
            var quote = Quote("10:05:00", 10m, 16000000);
            quote.OpenPrice = 10m;

            Assert.False(strategy.Verify(quote));
        }
    }
}
