using System;
using System.Linq;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// Multi-strategy screen: the five-minute pulse sale watches the first minute's low, then sells
    /// when a rise has slipped back and the following bounce fails.
    /// </summary>
    public class SellAtFiveMinutePulseStrategyTests
    {
        private static QuoteSnapshot Quote(string time, decimal last)
        {
            return new QuoteSnapshot { ProdCode = "600000", MarketCode = "SH", DataTime = new DateTime(2024, 3, 4).Add(TimeSpan.Parse(time)), LastPrice = last };
        }

        [Fact]
        public void SellsWhenTheBounceAfterASlipFromTheHighFails()
        {
            var strategy = new SellAtFiveMinutePulseStrategy();

            var answers = new[]
            {
                Quote("10:00:00", 10.00m), // first minute: low 10.00
                Quote("10:00:30", 10.05m),
                Quote("10:01:10", 10.10m), // past the minute: new high
                Quote("10:01:20", 10.08m), // slips more than 0.05% under the high (10.09495)
                Quote("10:01:30", 10.09m), // bounce
                Quote("10:01:40", 10.08m), // falls 0.01% under the bounce (10.088991)
            }.Select(strategy.Verify).ToArray();

            Assert.Equal(new[] { false, false, false, false, false, true }, answers);
        }

        [Fact]
        public void NothingIsSoldWhileTheFirstMinuteRuns()
        {
            var strategy = new SellAtFiveMinutePulseStrategy();

            var answers = new[] { Quote("10:00:00", 10m), Quote("10:00:20", 10.2m), Quote("10:00:40", 9.5m), Quote("10:00:50", 9.6m) }.Select(strategy.Verify).ToArray();

            Assert.DoesNotContain(true, answers);
        }
    }
}
