using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using h5sdkCSharp;
using QUABERIX.Adapter.Quote;
using QUABERIX.Adapter.Quote.CacheModels;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.QuoteDataProcess;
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

        /// <summary>The stand-in on the port that the shipped settings name, started once for the tests that use it.</summary>
        internal static H5StandInServer StandIn(int port) => server = server ?? new H5StandInServer(port).Start();

        internal static CH5IRecord Quote(string code, string market, double price, uint date = 0, uint time = 0)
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
        internal static void WithStartedQuotes(Action<IQuoteBase> job)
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
                    StandIn(shipped.Port);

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
                // A code never published is none (031's alert settings then report it as not listed).
                Assert.Null(QuoteHelper.GetSnapshot("600999", "XSHG"));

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
                // Both days fall in one week.
                Assert.Equal(30.2m, adapter.GetKLineByRange("600036", "XSHG", 0, 0, KLinePeriod.Weekly).Single().ClosePrice);

                var trend = adapter.GetTrend("600036", "XSHG", 20240102, 0, 1000);
                Assert.Equal(new[] { (1000, 31.5m), (1030, 29.8m) }, trend.Select(t => (t.Time, t.Price)));
            });
        }

        // 031's chart asks a day's one- and five-minute bars (QuaberixQuoteKLineChart under BlocksAndMenus.cs's ToPeriod): each bar
        // is built from the code's quotes of its span, at the span's first minute, its volume what they add to the day's.
        [Fact]
        public void MinuteKLinesAreBuiltFromTheQuotesOfTheirSpan()
        {
            WithStartedQuotes(adapter =>
            {
                foreach (var (time, price, volume) in new[] { (93000000u, 10.0, 10000.0), (93040000u, 10.4, 30000.0), (93100000u, 10.2, 60000.0), (93500000u, 10.6, 100000.0) })
                {
                    var quote = Quote("600038", "XSHG", price, 20240105, time);
                    quote.GetItem(387).SetDouble(volume, 0);
                    server.Publish(quote);
                }

                var ones = adapter.GetKLineByRange("600038", "XSHG", 20240105, 20240105, KLinePeriod.Min1);
                Assert.Equal(new[] { (930, 10.0m, 10.4m, 10.0m, 10.4m, 300L), (931, 10.2m, 10.2m, 10.2m, 10.2m, 300L), (935, 10.6m, 10.6m, 10.6m, 10.6m, 400L) },
                    ones.Select(k => (k.Time, k.OpenPrice, k.HighPrice, k.LowPrice, k.ClosePrice, k.Amount)));
                Assert.Equal(new DateTime(2024, 1, 5, 9, 31, 0), ones[1].DateTime);
                var fives = adapter.GetKLineByRange("600038", "XSHG", 20240105, 20240105, KLinePeriod.CK5);
                Assert.Equal(new[] { (930, 10.0m, 10.2m, 600L), (935, 10.6m, 10.6m, 400L) }, fives.Select(k => (k.Time, k.OpenPrice, k.ClosePrice, k.Amount)));
            });
        }

        [Fact]
        public void TicksComeBackForAPublishedCodeAsTheQuoteHelperAsks()
        {
            WithStartedQuotes(adapter =>
            {
                foreach (var (time, price, lots) in new[] { (93000000u, 8.51, 12.0), (93003000u, 8.52, 3.0), (93006500u, 8.5, 7.0) })
                {
                    var quote = Quote("600016", "XSHG", price, 20240105, time);
                    quote.GetItem(30).SetDouble(lots * 100, 0);
                    server.Publish(quote);
                }

                List<TickInfo> ticks = null;
                QuoteHelper.GetTickList("600016", "XSHG", 20240105, 0, SearchDirection.Backward, 2, t => ticks = t);

                Assert.Equal(new[] { (93003000, 8.52m, 3L), (93006500, 8.5m, 7L) }, ticks.Select(t => (t.Time, t.Price, t.Amount)));
                Assert.Equal(new DateTime(2024, 1, 5, 9, 30, 6, 500), ticks[1].DateTime);
                Assert.Equal(8.51m, adapter.GetTick("600016", "XSHG", 20240105, 0, SearchDirection.Forward, 1).Single().Price);
            });
        }

        [Fact]
        public void ALimitUpQuoteCarriesItsTradingStatusAndItsMarketsExchangeType()
        {
            WithStartedQuotes(adapter =>
            {
                var quote = Quote("600554", "XSHG", 11.0);
                quote.GetItem(55).SetString("S", 0);
                quote.GetItem(140).SetDouble(10.0, 0);
                quote.GetItem(20028).SetDouble(11.0, 0);
                quote.GetItem(10135).SetString("Trading", 0);
                server.Publish(quote);
                server.Publish(Quote("600555", "XSHG", 9.0));

                var limitUp = QuoteHelper.GetSnapshot("600554", "XSHG");
                // The grab limit-up screen orders only a quote in continuous trading (GrabLimitUpViewModel.AutoEntrust).
                Assert.Equal(TradeStatus.TradedConstituent, limitUp.TradeStatus);
                Assert.False(limitUp.IsStopt());
                Assert.Equal(TradeStatus.NonTradeTime, QuoteHelper.GetSnapshot("600555", "XSHG").TradeStatus);
                // Its order goes out under the counter's exchange type of the quote's market (GrabLimitUpMonitorInfo).
                Assert.Equal(ExchangeType.Sse, MarketExchangeTypeHelper.MarketCodeToExchangeType(limitUp.MarketCode));
                Assert.Equal(ExchangeType.Szse, MarketExchangeTypeHelper.MarketCodeToExchangeType("XSHE.ESA.M"));
            });
        }

        [Fact]
        public void TheEtfArbitrageReadsTheFundsPriceOfItsExchange()
        {
            WithStartedQuotes(adapter =>
            {
                server.Publish(Quote("510300", "XSHG", 3.912));

                var info = new ETFArbitageService().GetETFCodeMonitorInfo(
                    new ETFCodeQryResponse { FundCode = "510300", ExchangeType = ExchangeType.Sse, ReportUnit = 900000 }, new List<ETFComponentInfo>());

                Assert.Equal(3.912, info.LastPrice, 6);
                Assert.Equal(3.912 * 900000, info.EstimateBalance, 3);
            });
        }

        [Fact]
        public void AnOptionChainIsBuiltForAPublishedUnderlyingWithItsStrikes()
        {
            WithStartedQuotes(adapter =>
            {
                uint expire = uint.Parse(DateTime.Today.AddDays(90).ToString("yyyyMMdd"));
                server.Publish(Quote("510050", "XSHG", 3.2));
                foreach (var (code, callPut, strike) in new[] { ("10000001", "C", 3.0), ("10000002", "P", 3.0), ("10000003", "C", 3.1), ("10000004", "P", 3.1) })
                {
                    var option = Quote(code, "XSHO", callPut == "C" ? 0.25 : 0.05);
                    option.GetItem(20101).SetString("510050", 0);
                    option.GetItem(20107).SetString(callPut, 0);
                    option.GetItem(20103).SetDouble(strike, 0);
                    option.GetItem(20102).SetInt32(expire, 0);
                    option.GetItem(20110).SetInt32(expire, 0);
                    server.Publish(option);
                }
                // The login loads each market's code table as it starts.
                adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);

                new Main(new List<QuoteCode> { new QuoteCode { MarketCode = "XSHO" } }).Start();

                // Once the chain subscribes its codes, a quote of the underlying recomputes each pair.
                var until = DateTime.Now.AddSeconds(10);
                while (server.Publish(Quote("510050", "XSHG", 3.2)) == 0 && DateTime.Now < until) Thread.Sleep(50);
                OptionIndexSnapshot index = null;
                while ((index = adapter.CachedData.GetOptionIndexSnapshot("10000001", "XSHO")) == null && DateTime.Now < until) Thread.Sleep(50);
                Assert.NotNull(index);
                Assert.Equal(0.2, index.InnerPrice, 6);
                // The pairs are recomputed one after another.
                while (adapter.CachedData.GetOptionIndexSnapshot("10000004", "XSHO") == null && DateTime.Now < until) Thread.Sleep(50);
                Assert.NotNull(adapter.CachedData.GetOptionIndexSnapshot("10000004", "XSHO"));
            });
        }
    }
}
