using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using PTrade.Tests.Login;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.Quote
{
    // What 018's tools read from the quote adapter that the login starts (LoginQuoteTests), through 028's QuoteHelper
    // as they call it, from quotes published to the H5 stand-in: the boards' code lists, a quote's time of day and
    // five-minute change, and a week K-line's turnover ratio.
    public class QuoteBoardsAndFiguresTests
    {
        [Fact]
        public void EachBoardThatTheToolsAskListsItsCodes()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                var server = LoginQuoteTests.StandIn(0);
                var codes = new[] { "600811", "000811", "002811", "300811", "688811", "510811" };
                foreach (var code in codes) server.Publish(LoginQuoteTests.Quote(code, code.StartsWith("6") || code.StartsWith("5") ? "XSHG" : "XSHE", 10));
                adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);
                string[] Board(params string[] markets)
                {
                    List<QuoteSnapshot> list = null;
                    QuoteHelper.GetProductList(markets.Select(m => new QuoteCode { MarketCode = m }).ToList(), l => list = l);
                    return list.Select(s => s.ProdCode).Where(codes.Contains).OrderBy(c => c).ToArray();
                }

                // 018's week K-line monitor (WeekKLineMonitorViewModel.GetProducts): main boards, SME, ChiNext, STAR.
                Assert.Equal(new[] { "000811", "600811" }, Board("SH", "SZ"));
                Assert.Equal(new[] { "002811", "300811", "688811" }, Board("ZX", "CY", "KC"));
                // 018's grab tool (GrabTradeViewModel.GetProductList) under its market codes.
                var grab = typeof(GrabTradeMonitorInfo).Assembly.GetType("Bribebex.PTrade.Stock.Advance.ViewModels.MarketCode");
                Assert.Equal(codes.Take(5).OrderBy(c => c), Board(grab.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Select(f => (string)f.GetValue(null)).ToArray()));
                // 018's chase limit-up import splits its SupportedMarket, "sz;sh", on ';'.
                Assert.Equal(new[] { "000811", "600811" }, Board("sz;sh".Split(';')));
            });
        }

        [Fact]
        public void ASnapshotCarriesItsTimeOfDay()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                var server = LoginQuoteTests.StandIn(0);
                server.Publish(LoginQuoteTests.Quote("600812", "XSHG", 10.0, 20240105, 94512500));
                server.Publish(LoginQuoteTests.Quote("600813", "XSHG", 10.0));

                // 018's chase limit-up orders only inside its window (ChaseLimitUpTwoViewModel.IsTradingDate, HHmmss).
                Assert.Equal(new DateTime(2024, 1, 5, 9, 45, 12, 500), QuoteHelper.GetSnapshot("600812", "XSHG").DataTime);
                // A quote published without a time is stamped as the stand-in keeps it.
                var stamped = QuoteHelper.GetSnapshot("600813", "XSHG").DataTime;
                Assert.InRange(stamped, DateTime.Now.AddMinutes(-1), DateTime.Now);
            });
        }

        [Fact]
        public void ASnapshotCarriesItsChangeOverTheLastFiveMinutes()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                var server = LoginQuoteTests.StandIn(0);
                foreach (var (time, price) in new[] { (93000000u, 9.8), (94000000u, 10.0), (94300000u, 10.2), (94600000u, 10.5) })
                {
                    server.Publish(LoginQuoteTests.Quote("600814", "XSHG", price, 20240105, time));
                }

                // 018's chase limit-up compares ChangePctMin5 / 100 with its five-minute setting (ChaseLimitUpTwoViewModel.SnapshotPipe.cs).
                Assert.Equal(5m, QuoteHelper.GetSnapshot("600814", "XSHG").ChangePctMin5);
            });
        }

        [Fact]
        public void AWeeksKLineCarriesItsTurnoverRatio()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                var server = LoginQuoteTests.StandIn(0);
                foreach (var (date, shares) in new[] { (20240108u, 20000.0), (20240110u, 30000.0) })
                {
                    var quote = LoginQuoteTests.Quote("600815", "XSHG", 10.0, date);
                    quote.GetItem(387).SetDouble(shares * 100, 0);
                    quote.GetItem(110).SetDouble(1000000, 0);
                    server.Publish(quote);
                }

                // 018's week K-line monitor's turnover sell rule reads the newest week's bar (WeekKLineMonitorViewModel).
                var week = QuoteHelper.GetKLineByOffset("600815", "XSHG", KLinePeriod.Weekly, date: 0, time: -1, count: 1,
                    direction: SearchDirection.Backward, mode: RightRecoveryMode.None).Single();
                Assert.Equal((50000L, 5m), (week.Amount, week.TurnoverRatio));
            });
        }
    }
}
