using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using h5sdkCSharp;
using PTrade.Tests.Login;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.Quote
{
    // The markets, codes and snapshot fields that the tools compute with, from the quote adapter that the login starts
    // (LoginQuoteTests) and the quotes published to the H5 stand-in, read as the tools read them (028's QuoteHelper or the
    // adapter itself).
    public class QuoteMarketsAndFieldsTests
    {
        /// <summary>The number the adapter reads a field under that no file numbers (its H5Fields lookup).</summary>
        private static int Field(string name) => (int)typeof(QuaberixQuoteAdapter).Assembly.GetType("QUABERIX.Adapter.Quote.H5Fields")
            .GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        private static void Publish(CH5IRecord quote, params (int Tag, double Value)[] fields)
        {
            foreach (var (tag, value) in fields) quote.GetItem(tag).SetDouble(value, 0);
            LoginQuoteTests.StandIn(0).Publish(quote);
        }

        [Fact]
        public void ASnapshotCarriesItsMarketsPrecisionSessionsAndLevel()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                Publish(LoginQuoteTests.Quote("510821", "XSHG@ETF", 3.912));
                adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);

                var market = QuoteHelper.GetSnapshot("510821", "XSHG@ETF").MarketInfo;
                // 028's order panels step a price by its market's precision (EntrustPanel.UpdatePricePrecision).
                Assert.Equal(3, market.PricePrecision);
                // 076's grid trade and 069's spread tool trade inside its sessions (SELLAFEN Utility.IsTradeTime).
                Assert.Equal(new[] { (930, 1130, 570, 690), (1300, 1500, 780, 900) }, market.TradeSections.Select(t => (t.OpenTime, t.CloseTime, t.OpenMinutes, t.CloseMinutes)));
                Assert.True(SELLAFEN.Utility.IsTradeTime(market.TradeSections, DateTime.Today.AddHours(10)));
                // 051's status bar finds the server by its markets' level (BottomViewModel.OnQuoteStatusChanged).
                Assert.Contains(adapter.CurrentServer.Exchanges, e => e.Mic == "XSHG" && e.QuoteLevel == QuoteLevel.Level1 && e.InitDate > 0);
            });
        }

        [Fact]
        public void SnapshotsCodeListRowsAndWizardRowsCarryTheirMic()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                Publish(LoginQuoteTests.Quote("600822", "XSHG", 8.8));
                adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);

                // 018's and 019's baskets take a stock's exchange from its Mic (AlgoBasketSettingViewModel.GetExchangeType).
                Assert.Equal("XSHG", QuoteHelper.GetSnapshot("600822", "XSHG").Mic);
                Assert.Equal("XSHG", adapter.GetProductList(new QuoteCode(null, "XSHG")).Single(p => p.ProdCode == "600822").Mic);
                Assert.Equal("XSHG", adapter.GetKeyboradWizard("600822", 20).Single().Mic);
            });
        }

        [Fact]
        public void MarketsAskedUnderOtherNamesAreAnsweredForTheMarketTheyName()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                Publish(LoginQuoteTests.Quote("511180", "XSHG", 101.5));
                Publish(LoginQuoteTests.Quote("204091", "XSHG", 1.8));
                Publish(LoginQuoteTests.Quote("1B0007", "XSHE", 1.9));
                foreach (var date in new[] { 20240102u, 20240103u }) Publish(LoginQuoteTests.Quote("000001", "XSHG", 3000 + date % 10, date));
                Publish(LoginQuoteTests.Quote("IF0000", "CCFX", 3500), (20104, 300));
                Publish(LoginQuoteTests.Quote("m1805-C-2400", "XDCE", 60));
                adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);

                // 018's convertible arbitrage ("SH") and auto reverse repo (the counter's exchange types 1, 2 and 0).
                Assert.Equal(101.5m, QuoteHelper.GetSnapshot("511180", "SH").LastPrice);
                Assert.Equal(1.8m, QuoteHelper.GetSnapshot("204091", "1").LastPrice);
                Assert.Equal(("XSHE", 1.9m), (QuoteHelper.GetSnapshot("1B0007", "2").MarketCode, QuoteHelper.GetSnapshot("1B0007", "0").LastPrice));
                // 076's grid trade takes its last trading dates from "SH000001" of "sh000001".
                Assert.Equal(new[] { 20240102, 20240103 }, adapter.GetKLineByOffset("SH000001", "sh000001", KLinePeriod.DAY, 0, -1, 5, SearchDirection.LEFT).Select(k => k.Date));
                // The futures markets that the server lists are loaded: 016's IF0000 of "SF", 035's option of "DCE", 042's market list.
                var future = QuoteHelper.GetSnapshot("IF0000", "SF");
                Assert.Equal((3500m, 300, 900), (future.LastPrice, future.ContractUnit, future.MarketInfo.TradeSections.Last().CloseMinutes));
                Assert.Equal(1380, QuoteHelper.GetSnapshot("m1805-C-2400", "DCE").MarketInfo.TradeSections.Last().CloseMinutes);
                Assert.Equal("XDCE", adapter.GetMarketList("DCE").Single().Mic);
            });
        }

        [Fact]
        public void TheSnapshotFieldsThatToolsComputeWithAreSet()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                var quote = LoginQuoteTests.Quote("600823", "XSHG", 10.6);
                quote.GetItem(Field("StockStatus")).SetString("S", 0);
                Publish(quote, (140, 10.0), (387, 100000 * 100), (8504, 1040000), (110, 1000000), (20180, 5000), (20179, 6000),
                    (Field("SpecialMarker"), 4), (Field("PledgeMortgageRate"), 0.6), (Field("RegFlag"), 1));
                adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);

                var snapshot = QuoteHelper.GetSnapshot("600823", "XSHG");
                // 018's time momentum (average-price deviation, a credit account's order), 018's chase limit-up, 028's alerts.
                Assert.Equal((10.4m, 1000000m, 10m, 5000m, 6000m), (snapshot.WAvgPrice, snapshot.CirculationShares, snapshot.TurnoverRatio, snapshot.TotalBid, snapshot.TotalOffer));
                Assert.NotEqual(0UL, Convert.ToUInt64(snapshot.SpecialMarker) & 0x04);
                // 018's fast-trade panel's prices, 035's stock status, 074's margin notice.
                Assert.Equal((0.6, 10.6, 10.0, 'S'), (snapshot.PledgeMortgageRate, ((QuoteCode)snapshot).Last, ((QuoteCode)snapshot).LastClose, snapshot.StockStatus));
                Assert.True(QuoteHelper.GetStaticSnapshot("600823", "XSHG").RegFlag);
                // 031's 涨幅>5% list: a rise above 5% carries its marker.
                Assert.Contains(adapter.GetSortGroup(null, new List<string> { "XSHG" }, SpecialMarker.PriceUpOver5, "PriceChange", null, 0, 0, SortType.Desc), s => s.ProdCode == "600823");
            });
        }

        [Fact]
        public void SortingTheWizardAndTimedKLineRangesHonourTheirArguments()
        {
            LoginQuoteTests.WithStartedQuotes(adapter =>
            {
                var codes = new[] { "600824", "600825", "600826" };
                var preCloses = new[] { 10.0, 12.0, 10.0 };
                for (int i = 0; i < codes.Length; i++)
                {
                    var quote = LoginQuoteTests.Quote(codes[i], "XSHG", 10 + i);
                    quote.GetItem(Field("SecurityType")).SetString(i == 1 ? "ETF" : "ESA", 0);
                    Publish(quote, (140, preCloses[i]));
                }
                foreach (var date in new[] { 20240102u, 20240103u, 20240104u }) Publish(LoginQuoteTests.Quote("600827", "XSHG", 9, date));
                adapter.InitData(MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(null), -1);

                // 031's optional stocks sort by "PriceChange"; 032's contract dialog by code and name.
                var byChange = adapter.GetSortGroup(null, new List<string> { "XSHG" }, "PriceChange", null, 0, 0, SortType.Desc).Select(s => s.ProdCode).Where(codes.Contains);
                Assert.Equal(new[] { "600826", "600824", "600825" }, byChange);
                var byCode = adapter.GetSortGroup(Enumerable.Reverse(codes).Select(c => new QuoteCode(c, "XSHG")).ToList(), null, SpecialMarker.None, null, null, 0, 0, SortType.ByProdCodeName);
                Assert.Equal(codes, byCode.Select(s => s.ProdCode));
                Assert.Equal(new[] { "600824", "600826" }, adapter.GetKeyboradWizard("60082", 20, null, new List<string> { "ESA" }).Select(s => s.ProdCode).Where(codes.Contains).OrderBy(c => c));
                // 041's drawdown and 060's portfolio monitor ask a yyyyMMddHHmm range (a day's bar stands at its day's start).
                Assert.Equal(new[] { 20240103, 20240104 }, adapter.GetKLineByRange("600827", "XSHG", 202401020930, 202401041500, KLinePeriod.Day).Select(k => k.Date));
            });
        }

        [Fact]
        public void TheServersAuthAndALevelTwoLogoutAreRaised()
        {
            using (var level2 = new H5StandInServer().Start())
            {
                var config = new AdapterConfig();
                config.QuoteAdapters.Add(new Adapter { AdapterId = 1, Servers = { new Server { Name = "L2", Ip = level2.Ip, Port = level2.Port, AppKey = "{Server:AppKey}", AppSecret = "{Server:AppSecret}", QuoteLevel = QuoteLevel.Level2 } } });
                var adapter = new QuaberixQuoteAdapter();
                var auth = new List<string>();
                var logout = new ManualResetEventSlim();
                // 051's status bar and shell (BottomViewModel.InitQuote, ShellViewModel.OnQuoteUserAuthChanged).
                adapter.OnUserAuthChanged += (s, info) => auth.Add(info);
                adapter.OnL2LoginOut += (s, server, type, reason) => { if (server.Name == "L2" && type == L2LoginOutType.Exception) logout.Set(); };
                adapter.Init(config);
                adapter.Connect(10);

                Assert.StartsWith("L2:", auth.Single());
                level2.Dispose();
                Assert.True(logout.Wait(10000));
            }
        }
    }
}
