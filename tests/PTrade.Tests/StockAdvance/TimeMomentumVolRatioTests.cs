using System.Linq;
using Bribebex.PTrade.Stock.Advance.Models;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The time-momentum screen (018 TimeMomentumTradeViewModel, a WPF plug-in) checks each enabled
    // factor on an entry's newest ticks (TimeMomentumEntrustInfo.CalFactors): in trade time the
    // volume ratio is the window's traded volume per minute against the per-minute average of the
    // five day bars before today (240 minutes a day).
    public class TimeMomentumVolRatioTests
    {
        [Fact]
        public void TheVolumeRatioIsAgainstTheAverageOfTheFiveDaysBeforeToday()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                var server = LoginQuoteTests.StandIn(0);
                // Five days of 12000 to 60000 shares (180000, 150 a minute), then today's bar.
                var days = new[] { (20240301u, 12000.0), (20240304u, 24000.0), (20240305u, 36000.0), (20240306u, 48000.0), (20240307u, 60000.0), (20240308u, 6000.0) };
                foreach (var (date, shares) in days)
                {
                    var quote = LoginQuoteTests.Quote("600861", "XSHG", 10.0, date);
                    quote.GetItem(387).SetDouble(shares * 100, 0);
                    server.Publish(quote);
                }

                // 20 ticks (one minute) in which 300 shares trade: twice the average minute.
                var info = new TimeMomentumEntrustInfo { StockCode = "600861", MarketCode = "XSHG", IsTradeTime = true };
                info.TimeMomentumTicks.AddRange(Enumerable.Range(0, 20).Select(i => new TimeMomentumTickInfo { TotalAmount = i == 19 ? 300 : 0 }));
                info.CalFactors(20);
                Assert.Equal(2m, info.VolRatio);
            });
        }
    }
}
