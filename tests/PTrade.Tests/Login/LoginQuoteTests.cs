using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login;
using Bribebex.PTrade.Core;
using h5sdkCSharp;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Xunit;

namespace PTrade.Tests.Login
{
    // The login's quote start (061 LoginPanel.StartQuote → AuthQuoteStation → SetQuoteServerConfig, then
    // QuoteAdapter_OnQuoteInitialized once the adapter is up), as LoginTests follows the panel's Login: the adapter
    // settings shipped beside the program name the H5 stand-in on this machine, and the quotes published to the
    // stand-in come back through QuaberixContext.QuoteAdapter.
    public class LoginQuoteTests
    {
        private static H5StandInServer server;

        private static CH5IRecord Quote(string code, string market, double price, uint date = 0, uint time = 0)
        {
            var quote = new CH5IRecord();
            quote.GetItem(48).SetString(code, 0);
            quote.GetItem(167).SetString(market, 0);
            quote.GetItem(31).SetDouble(price, 0);
            quote.GetItem(72).SetInt32(100, 0);
            if (date != 0) quote.GetItem(230).SetInt32(date, 0);
            if (time != 0) quote.GetItem(10178).SetInt32(time, 0);
            return quote;
        }

        // The program's one adapter, as the login leaves it; installed afresh so the other tests keep the unconnected one.
        private static void WithStartedQuotes(Action<IQuoteBase> job)
        {
            var before = QuaberixContext.QuoteAdapter;
            QuaberixContext.QuoteAdapter = new QuaberixQuoteAdapter();
            try
            {
                PTradeCore.CoreGlobal.Run(() =>
                {
                    var config = AdapterConfig.Deserilize(SystemHelper.AdapterSettingPath, true);
                    var shipped = config.GetCurrentAdapter().Servers.Single();
                    Assert.Equal("127.0.0.1", shipped.Ip);
                    server = server ?? new H5StandInServer(shipped.Port).Start();

                    var adapter = QuaberixContext.QuoteAdapter;
                    var reported = new List<SessionStatus>();
                    adapter.OnServerStatusChanged += (s, info, status) => reported.Add(status);
                    adapter.Init(config);
                    adapter.Connect(10);
                    Assert.Equal(SessionStatus.Connected, reported.Single());
                    Assert.Equal(ServerStatus.Connected, adapter.Status);
                    Assert.Equal(shipped.Port, adapter.CurrentServer.PeerPort);
                    adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);

                    job(adapter);
                    return 0;
                });
            }
            finally
            {
                QuaberixContext.QuoteAdapter = before;
            }
        }

        [Fact]
        public void TheLoginsQuoteStartReachesTheStandInWhosePricesComeBackAndArePushed()
        {
            WithStartedQuotes(adapter =>
            {
                var subscriber = new object();
                var pushed = new ManualResetEventSlim();
                decimal pushedPrice = 0;
                adapter.Subscribe(new[] { new QuoteCode("600570", "XSHG") }, subscriber, true, q =>
                {
                    pushedPrice = q.LastPrice;
                    pushed.Set();
                    return Task.CompletedTask;
                });

                Assert.Equal(1, server.Publish(Quote("600570", "XSHG", 35.21)));
                Assert.Equal(0, server.Publish(Quote("000001", "XSHE", 11.5)));
                Assert.True(pushed.Wait(5000));
                Assert.Equal(35.21m, pushedPrice);

                // 056's StockMarketViewModel reads a code's snapshot through 028's QuoteHelper.
                var first = QuoteHelper.GetSnapshot("600570", "XSHG");
                var second = QuoteHelper.GetSnapshot("000001", "XSHE");
                Assert.Equal((35.21m, 100), (first.LastPrice, first.SharesPerHand));
                Assert.Equal((11.5m, "XSHE"), (second.LastPrice, second.MarketCode));

                adapter.CancelSubscribe(subscriber);
                Assert.Equal(0, server.Publish(Quote("600570", "XSHG", 35.3)));
            });
        }

        [Fact]
        public void KLinesAndTrendsAreBuiltFromTheQuotesTheStandInKeeps()
        {
            WithStartedQuotes(adapter =>
            {
                server.Publish(Quote("600036", "XSHG", 30.0, 20240102, 930));
                server.Publish(Quote("600036", "XSHG", 31.5, 20240102, 1000));
                server.Publish(Quote("600036", "XSHG", 29.8, 20240102, 1030));
                server.Publish(Quote("600036", "XSHG", 30.2, 20240103, 930));

                var days = adapter.GetKLineByRange("600036", "XSHG", 20240101, 20240131, KLinePeriod.Day);
                Assert.Equal(new[] { 20240102, 20240103 }, days.Select(k => k.Date));
                Assert.Equal((30.0m, 31.5m, 29.8m, 29.8m), (days[0].OpenPrice, days[0].HighPrice, days[0].LowPrice, days[0].ClosePrice));
                var last = adapter.GetKLineByOffset("600036", "XSHG", KLinePeriod.Day, 0, -1, 1);
                Assert.Equal(20240103, last.Single().Date);
                // Both days fall in one week; no file gives a minute period, so the stand-in has no such bars.
                Assert.Equal(30.2m, adapter.GetKLineByRange("600036", "XSHG", 0, 0, KLinePeriod.Weekly).Single().ClosePrice);
                Assert.Empty(adapter.GetKLineByRange("600036", "XSHG", 0, 0, KLinePeriod.Min1));

                var trend = adapter.GetTrend("600036", "XSHG", 20240102, 0, 1000);
                Assert.Equal(new[] { (1000, 31.5m), (1030, 29.8m) }, trend.Select(t => (t.Time, t.Price)));
            });
        }
    }
}
