using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.ProgrammaticT0;
using Bribebex.PTrade.ProgrammaticT0.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.ProgrammaticT0
{
    // The T+0 service reads the account's schemes and their stocks from the counter and counts, per
    // stock, what a running detail still holds (reported less sold): the amount the T+0 screens
    // trade back against. Hidden details ('h') and finished ones hold nothing.
    public class T0TradeServiceTests
    {
        // A scheme made as 063's scheme dialog makes it (StrategySchemeEntrust), for the logged-in
        // account at the stand-in: its number comes back, and the service counts each running
        // detail's reported amount as the stock's scheme holding.
        [Fact]
        public void ATPlusZeroSchemeGetsItsNumberAndItsStocksHoldingIsCountedFromTheCounter()
        {
            // What the account's other schemes (other tests') already hold of the stock.
            int before = 0;
            WithUser(new Box(), t0 =>
            {
                t0.QueryStrategyScheme().Wait();
                before = t0.GetSchemeAmount("600000");
            });
            var scheme = Scheme(501, ("600000", 700));

            Assert.False(scheme.HasError, scheme.ErrorInfo);
            Assert.Matches("^[0-9]+$", scheme.Response.SchemeNo);
            WithUser(new Box(), t0 =>
            {
                t0.QueryStrategyScheme().Wait();
                Assert.Equal(before + 700, t0.GetSchemeAmount("600000"));
            });
        }

        // The service subscribes to the topics shipped in the settings; the counter pushes each order its
        // strategy places for a scheme's stocks, and each fill, which the trade API reads back, and what they
        // changed, which the service shows.
        [Fact]
        public void ASchemesOrdersAndFillsArePushedOnTheShippedTopics()
        {
            // An account no other test's subscriber shares, on the program's current T2 connection,
            // funded for the strategy's buys by a transfer in.
            Infrastructure.TradeDataTests.Connect();
            Infrastructure.TradeDataTests.Fund("71066", 300 * 10.5 + 200 * 2.8);
            SecuUser secu = null;
            var pushes = new System.Collections.Concurrent.ConcurrentQueue<(string Topic, byte[] Data)>();
            WithUser(new Box(), t0 =>
            {
                MC2SubscriberPool.Instance.GetMC2Subscriber(secu).OnPublished += (id, data, recv) => pushes.Enqueue((recv.TopicName, data));
                var scheme = Scheme(secu, 704, ("600000", 300), ("510050", 200)).Response.SchemeNo;

                Assert.True(SpinWait.SpinUntil(() => pushes.Count(p => p.Topic == SettingService.Read<string>("SchemeDealTopic")) >= 2, 20000));
                var entrusts = pushes.Where(p => p.Topic == SettingService.Read<string>("SchemeEntrustTopic")).Select(p => secu.Api.OnSchemeEntrustReturn(p.Data)).Where(e => e.SchemeNo == scheme).ToList();
                var deals = pushes.Where(p => p.Topic == SettingService.Read<string>("SchemeDealTopic")).Select(p => secu.Api.OnSchemeDealReturn(p.Data)).Where(d => d.SchemeNo == scheme).ToList();
                Assert.Equal(new[] { ("600000", 300), ("510050", 200) }, entrusts.GroupBy(e => e.EntrustNo).Select(g => (g.First().StockCode, g.First().EntrustAmount)));
                Assert.Equal(new[] { 300, 200 }, deals.GroupBy(d => d.BusinessId).Select(g => g.First().BusinessAmount));
                // The fills' pushes reach the service itself: the income push has it reload, so unasked it lists the
                // scheme running, with each stock's holding and what the strategy bought (the status, detail, hold and
                // fund pushes came before it knew the scheme).
                Assert.True(SpinWait.SpinUntil(() => t0.StrategySchemeInfos?.Any(i => i.SchemeNo == scheme) == true, 20000));
                Assert.Equal('1', t0.StrategySchemeInfos.Single(i => i.SchemeNo == scheme).SchemeStatus);
                Assert.Equal(300, t0.GetSchemeAmount("600000"));
                Assert.Equal(deals.GroupBy(d => d.BusinessId).Sum(g => g.First().BusinessBalance), t0.StrategySchemeInfos.Single(i => i.SchemeNo == scheme).BuyBalance, 6);
            }, () => secu = new SecuUser { FundAccount = "71066", ClientId = "71066", QueryRequestNum = 50, Api = new UFTApi() });
        }

        // 063's scheme dialog (ProgrammaticT0ConfigViewModel, a WPF view model) offers the strategies
        // of its strategy query and loads the first one's stock pool.
        [Fact]
        public void TheSchemeDialogOffersAStrategyAndItsStockPool()
        {
            var secu = Login.LoginTests.LogIn();
            var (strategies, pool) = Infrastructure.TradeDataTests.Run(() =>
            {
                var offered = Infrastructure.TradeDataTests.Answer(secu.Api.StrategySignalMngQry(new StrategySignalmngQryRequest(secu)));
                Assert.False(offered.HasError, offered.ErrorInfo);
                return (offered, Infrastructure.TradeDataTests.Answer(secu.Api.StrategySignalStockQry(new StrategySignalStockQryRequest(secu) { StrategyNo = offered.Result[0].StrategyNo })));
            });
            Assert.False(pool.HasError, pool.ErrorInfo);
            Assert.False(string.IsNullOrEmpty(strategies.Result[0].StrategyName));
            Assert.Contains(pool.Result, p => p.StockCode == "600000");
        }

        // 063's scheme tab and 018's smart algo list pause a running scheme, and resume or delete a paused one, as
        // their commands send it (each screen sends it only in that status); the service's list shows each status.
        [Fact]
        public void ASchemeIsPausedResumedAndDeletedAsTheScreensSendThem()
        {
            var secu = Login.LoginTests.LogIn();
            var no = Scheme(601, ("600000", 100)).Response.SchemeNo;
            char Status<T>(Func<Task<T>> send) where T : Reply
            {
                char status = ' ';
                WithUser(new Box(), t0 =>
                {
                    Infrastructure.TradeDataTests.Ok(send());
                    t0.QueryStrategyScheme().Wait();
                    status = t0.StrategySchemeInfos.Single(i => i.SchemeNo == no).SchemeStatus;
                });
                return status;
            }

            Assert.Equal('3', Status(() => secu.Api.StrategySchemePause(new StrategySchemePauseRequest(secu) { SchemeNo = no, StrategyNo = 601 })));
            Assert.Equal('1', Status(() => secu.Api.StrategySchemeBuild(new StrategySchemeBuildRequest(secu) { SchemeNo = no, StrategyNo = 601 })));
            Assert.Equal('3', Status(() => secu.Api.StrategySchemePause(new StrategySchemePauseRequest(secu) { SchemeNo = no, StrategyNo = 601 })));
            Assert.Equal('8', Status(() => secu.Api.StrategySchemeDelete(new StrategySchemeDeleteRequest(secu) { SchemeNo = no, StrategyNo = 601 })));
        }

        // A scheme whose buys pass the funds is kept failed to start ('4'), with no orders; 063's 设置 (offered for such a
        // scheme) modifies it as its dialog sends it: its name, end date, total quota, a stock's amount and a stock taken out
        // ('h'), and so corrected to what the funds allow it starts, buying its 200, and is listed under its strategy's name
        // (the service lists it only then: a fill's fund push of a scheme it lists reads its quote and the UI thread, which tests lack).
        // The holdings check lists each running detail whose stock the account holds less of than it reports: the buys of
        // 500 cover both until a sell-first scheme sells 300 of them.
        [Fact]
        public void ASchemeThatCannotStartIsModifiedAndTheHoldingsCheckFindsWhatARunningOneLacks()
        {
            Infrastructure.TradeDataTests.Fund("71362", 500 * 10.5);
            SecuUser secu = null;
            WithUser(new Box(), t0 =>
            {
                var no = Scheme(secu, 601, ("600000", 300)).Response.SchemeNo;
                IEnumerable<(string, string)> Lacking() => Infrastructure.TradeDataTests.Ok(secu.Api.StrategyStockCheck(new StrategyStockCheckRequest(secu))).Result.Select(c => (c.SchemeNo, c.SchemeCode));
                Assert.Empty(Lacking());

                var failed = Scheme(secu, 601, ("600000", 1000), ("510050", 100)).Response;
                Assert.Equal('4', failed.SchemeStatus);
                Infrastructure.TradeDataTests.Ok(secu.Api.StrategySchemeUpdate(new StrategySchemeUpdateRequest(secu)
                {
                    SchemeNo = failed.SchemeNo, StrategyNo = 601, SchemeName = "T0b", ValidDate = 20261216, TotalQuota = 100000,
                    SchemeCodeInfos = new List<DayTradeStrategySchemeCodeInfo>
                    {
                        new DayTradeStrategySchemeCodeInfo { SchemeCode = "510050", ExchangeType = "1", SchemeDetailStatus = 'h' },
                        new DayTradeStrategySchemeCodeInfo { SchemeCode = "600000", ExchangeType = "1", ReportAmount = 200 }
                    }
                }));
                t0.QueryStrategyScheme().Wait();
                var modified = t0.StrategySchemeInfos.Single(i => i.SchemeNo == failed.SchemeNo);
                Assert.Equal(("T0b", 20261216, "600000", 200), (modified.SchemeName, modified.ValidDate, modified.StrategySchemeDetailInfos.Single().SchemeCode, modified.StrategySchemeDetailInfos.Single().ReportAmount));
                Assert.Equal(('1', "日内T0示例"), (modified.SchemeStatus, modified.StrategyName));
                Assert.Equal(500, t0.GetSchemeAmount("600000"));

                var sell = Infrastructure.TradeDataTests.Ok(secu.Api.StrategySchemeEntrust(new StrategySchemeEntrustRequest(secu)
                {
                    StrategyNo = 601, SchemeName = "T0s", SchemeCodeInfos = { new DayTradeStrategySchemeCodeInfo { SchemeCode = "600000", ExchangeType = "1", ReportAmount = 300, EntrustBS = '2' } }
                })).Response.SchemeNo;
                Assert.Equal(new[] { (no, "600000"), (sell, "600000") }, Lacking().OrderBy(l => l.Item1 == sell));
            }, () => secu = new SecuUser { FundAccount = "71362", ClientId = "71362", QueryRequestNum = 50, Api = new UFTApi() });
        }

        // 018's income statistics of a scheme detail (DayTradeStrategySchemeIncomeViewModel) ask the counter for
        // that detail alone between two dates: its stock and what its strategy bought of it.
        [Fact]
        public void TheIncomeStatisticsOfADetailListThatDetailAlone()
        {
            var secu = Login.LoginTests.LogIn();
            var detail = Scheme(601, ("600000", 100), ("510050", 200)).Response.SchemeDetailInfos.Single(d => d.SchemeCode == "510050");
            var rows = Infrastructure.TradeDataTests.Call(() => secu.Api.QueryDayTradeStrategyFloatIncome(new DayTradeStrategyFloatIncomeQryRequest(secu)
            {
                StrategyNo = 601, SchemeDetailNo = detail.SchemeDetailNo, BeginDate = Infrastructure.TradeDataTests.Today, EndDate = Infrastructure.TradeDataTests.Today
            })).Result;

            var row = Assert.Single(rows);
            Assert.Equal(("510050", 200, 560d), (row.SchemeCode, row.BuyAmount, row.BuyBalance));
        }

        // 063's scheme tab lists a scheme with the end date and total quota it was sent with and its net buy, and
        // 018's smart algo lists its progress and each detail's: the shares reported and dealt.
        [Fact]
        public void ASchemeIsListedWithItsPlanNetBuyAndProgress()
        {
            Infrastructure.TradeDataTests.Fund("71364", 1000 * 10.5);
            SecuUser secu = null;
            WithUser(new Box(), t0 =>
            {
                var no = Infrastructure.TradeDataTests.Ok(secu.Api.StrategySchemeEntrust(new StrategySchemeEntrustRequest(secu)
                {
                    StrategyNo = 601, SchemeName = "T0", ValidDate = 20261216, TotalQuota = 100000,
                    SchemeCodeInfos = new List<DayTradeStrategySchemeCodeInfo> { new DayTradeStrategySchemeCodeInfo { SchemeCode = "600000", ExchangeType = "1", ReportAmount = 1000, EntrustBS = '1' } }
                })).Response.SchemeNo;
                t0.QueryStrategyScheme().Wait();
                var scheme = t0.StrategySchemeInfos.Single(i => i.SchemeNo == no);
                Assert.Equal((20261216, 100000d, 10500d, 1000d), (scheme.ValidDate, scheme.TotalQuota, scheme.NetBuyBalance, scheme.StrategySchemeDetailInfos.Single().BusinessAmount));
                // As SmartAlgoService's scheme query asks it.
                var listed = Infrastructure.TradeDataTests.Ok(secu.Api.QueryStrategySchemeInfo(new StrategySchemeInfoQryRequest(secu) { StrategyNo = 601 })).Result.Single();
                Assert.Equal((1000d, 1000d), (listed.ReportAmount, listed.DealAmount));
            }, () => secu = new SecuUser { FundAccount = "71364", ClientId = "71364", QueryRequestNum = 50, Api = new UFTApi() });
        }

        // A buy-first scheme of the logged-in account, as the scheme dialog sends it: the counter's
        // strategy buys each stock's reported amount at once at its last price.
        private static Reply<StrategySchemeEntrustResponse> Scheme(int strategyNo, params (string Code, int Amount)[] stocks) => Scheme(Login.LoginTests.LogIn(), strategyNo, stocks);

        private static Reply<StrategySchemeEntrustResponse> Scheme(SecuUser secu, int strategyNo, params (string Code, int Amount)[] stocks)
        {
            return Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(secu.Api.StrategySchemeEntrust(new StrategySchemeEntrustRequest(secu)
            {
                StrategyNo = strategyNo, SchemeName = "T0",
                SchemeCodeInfos = stocks.Select(s => new DayTradeStrategySchemeCodeInfo { SchemeCode = s.Code, ExchangeType = "1", ReportAmount = s.Amount, EntrustBS = '1' }).ToList()
            })));
        }

        // The dialog the error path shows: it keeps what it was given.
        private sealed class Box : IMessageBox
        {
            public string Message { get; set; }
            public string Caption { get; set; }
            public MessageBoxButton Button { get; set; }
            public MessageBoxImage Icon { get; set; }
        }

        // Runs a job on a service built for the logged-in account (or the user given): the
        // program's shared settings, an event aggregator and the message box the error path asks for.
        private static void WithUser(Box box, Action<T0TradeService> job, Func<SecuUser> secu = null)
        {
            var logIn = secu ?? Login.LoginTests.LogIn;
            var global = PTradeCore.CoreGlobal.Global;
            var events = new EventAggregator();
            var user = global.SecuUser;
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? events : service == typeof(IMessageBox) ? (object)box : null;
            try
            {
                global.SecuUser = logIn();
                job(new T0TradeService());
            }
            finally
            {
                global.SecuUser = user;
                IoC.GetInstance = before;
            }
        }

        // A scheme query that names no account is refused by the counter (the stand-in).
        [Fact]
        public void ASchemeQueryErrorShowsTheCountersText()
        {
            var box = new Box();
            Infrastructure.TradeDataTests.Connect();
            WithUser(box, t0 =>
            {
                // The dialog itself needs WPF's Application, which Mono lacks, so the call ends in
                // an exception once the box has its text.
                try { t0.QueryStrategyScheme().Wait(); } catch (AggregateException) { }
            }, () => new SecuUser { FundAccount = "", Api = new UFTApi() });

            Assert.Contains("names no fund account", box.Message);
            Assert.Equal("查询方案", box.Caption);
        }

        // The history screen asks the counter for the schemes' income between two dates and for a
        // stock's detail: a scheme made today is listed from today, and not from tomorrow.
        [Fact]
        public void TheHistoryListsTheSchemesAndTheirStocksOfTheDatesAsked()
        {
            var scheme = Scheme(502, ("510050", 300)).Response.SchemeNo;
            int today = int.Parse(DateTime.Now.ToString("yyyyMMdd")), tomorrow = int.Parse(DateTime.Now.AddDays(1).ToString("yyyyMMdd"));
            WithUser(new Box(), t0 =>
            {
                t0.QueryHisStrategyScheme(today, today, scheme).Wait();
                t0.QueryHisStrategySchemeDetail(today, today, scheme, "510050");
                Assert.Equal(today, t0.HisStrategySchemeInfos.Single().InitDate);
                Assert.True(SpinWait.SpinUntil(() => t0.HisStrategySchemeDetailInfos?.Count == 1, 20000));
                Assert.Equal(300, t0.HisStrategySchemeDetailInfos.Single().ReportAmount);

                t0.QueryHisStrategyScheme(tomorrow, tomorrow, scheme).Wait();
                Assert.Empty(t0.HisStrategySchemeInfos);
            });
        }

        // The income curve starts at each scheme's income from the counter and adds a point at the
        // stocks' quoted prices: the strategy's buy of 700 at the counter's last price 10.50,
        // held at the quote's 10.20, is 210 down.
        [Fact]
        public void TheIncomeCurveAddsEachSchemesDetailIncomeAtTheLastPrice()
        {
            var scheme = Scheme(701, ("600064", 700)).Response.SchemeNo;
            var other = Scheme(702, ("510050", 100)).Response.SchemeNo;
            WithUser(new Box(), t0 =>
            {
                var market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1");
                ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(new QuoteSnapshot { ProdCode = "600064", MarketCode = market, LastPrice = 10.2m });
                t0.QueryStrategyScheme().Wait();
                var curve = t0.StrategySchemeInfos.Single(i => i.SchemeNo == scheme).TotalIncomeData;
                // The curve starts at the counter's income less fares.
                Assert.Equal(0, curve.Single().TotalIncome, 6);

                // The selected scheme's curve grows on the UI thread, which tests lack: another is selected.
                t0.StrategySchemeInfo = t0.StrategySchemeInfos.Single(i => i.SchemeNo == other);
                t0.DrawTotalIncomePoint();

                Assert.True(SpinWait.SpinUntil(() => curve.Count == 2, 20000));
                Assert.Equal(-210, curve[1].TotalIncome, 6);
            });
        }

        // A scheme detail's status as the counter pushes it on the detail topic.
        private static byte[] DetailStatus(string account, StrategySchemeInfo scheme, char status)
        {
            var detail = scheme.StrategySchemeDetailInfos.Single();
            var packer = new TORREBEX.Communication.T2Packer();
            packer.BeginPack();
            packer.AddField("fund_account");
            packer.AddField("init_date", T2PackerFieldType.Int);
            packer.AddField("scheme_no");
            packer.AddField("strategy_no", T2PackerFieldType.Int);
            packer.AddField("scheme_detail_no");
            packer.AddField("scheme_detail_status", T2PackerFieldType.Char);
            packer.AddValue(account); packer.AddValue(detail.InitDate); packer.AddValue(scheme.SchemeNo); packer.AddValue(scheme.StrategyNo); packer.AddValue(detail.SchemeDetailNo); packer.AddValue(status);
            packer.EndPack();
            return packer.PackerBuffer;
        }

        // An order of a scheme as the counter pushes it on the entrust topic, under the names the
        // trade API reads it by (its hidden lookup, FieldNames.Get).
        private static byte[] SchemeEntrust(string account, string schemeNo, string entrustNo)
        {
            var packer = new TORREBEX.Communication.T2Packer();
            packer.BeginPack();
            packer.AddField(FieldNameTable.FieldNames.Get(151246160963L));
            packer.AddField(FieldNameTable.FieldNames.Get(151246288659L));
            packer.AddField(FieldNameTable.FieldNames.Get(151246133788L));
            packer.AddField(FieldNameTable.FieldNames.Get(151246744961L));
            packer.AddField("entrust_no");
            packer.AddValue(account); packer.AddValue(schemeNo); packer.AddValue("1"); packer.AddValue("600000"); packer.AddValue(entrustNo);
            packer.EndPack();
            return packer.PackerBuffer;
        }

        // Pushes come on the program's shared T2 connection, pointed at the stand-in, under the
        // topics named in the settings, for the account's own subscriber (a user of an account no
        // other test's service shares, on the shipped trade API, its schemes at the counter). Only
        // strategies above 500 are the T+0 service's: a detail push for another leaves its stock's
        // holding as it was. Entrust pushes are read by the trade API and kept for the selected
        // scheme only.
        [Fact]
        public void SchemePushesRecountTheHoldingAndListTheSelectedSchemesEntrusts()
        {
            var server = Infrastructure.TradeDataTests.Connect();
            var global = PTradeCore.CoreGlobal.Global;
            var settings = global.UserConfig;
            string detailTopic = PTradeCore.CoreGlobal.Run(() => SettingService.Read<string>("SchemeDetailTopic")), entrustTopic = PTradeCore.CoreGlobal.Run(() => SettingService.Read<string>("SchemeEntrustTopic"));
            {
                SecuUser secu = null;
                WithUser(new Box(), t0 =>
                {
                    Infrastructure.TradeDataTests.Fund("71064", 1500 * 10.5);
                    string mine = Scheme(secu, 703, ("600000", 1000)).Response.SchemeNo, others = Scheme(secu, 400, ("600064", 500)).Response.SchemeNo;
                    t0.QueryStrategyScheme().Wait();
                    var scheme = t0.StrategySchemeInfos.Single(i => i.SchemeNo == mine);
                    Assert.Equal(1000, t0.GetSchemeAmount("600000"));
                    var account = new Dictionary<string, string> { ["fund_account"] = "71064" };

                    server.Publish(detailTopic, account, DetailStatus("71064", t0.StrategySchemeInfos.Single(i => i.SchemeNo == others), '3'));
                    server.Publish(detailTopic, account, DetailStatus("71064", scheme, '3'));

                    Assert.True(SpinWait.SpinUntil(() => t0.GetSchemeAmount("600000") == 0, 20000));
                    Assert.Equal(500, t0.GetSchemeAmount("600064"));
                    Assert.Equal('3', scheme.StrategySchemeDetailInfos[0].SchemeDetailStatus);

                    t0.StrategySchemeInfo = scheme;
                    server.Publish(entrustTopic, account, SchemeEntrust("71064", others, "990087"));
                    server.Publish(entrustTopic, account, SchemeEntrust("71064", mine, "990088"));
                    // Beside the pushed order, the list holds the one the scheme's strategy placed at the counter,
                    // each keyed by its number as UFTApi's order query keys its rows (the pushed ones carry numbers the
                    // counter has not given in this run: one it had given would be the same row).
                    Assert.True(SpinWait.SpinUntil(() => t0.EntrustInfos != null && t0.EntrustInfos.Count == 2 && t0.EntrustInfos.Any(e => e.EntrustNo == "990088"), 20000));
                    Assert.All(t0.EntrustInfos, e => Assert.Equal(mine, e.SchemeNo));
                }, () =>
                {
                    secu = new SecuUser { FundAccount = "71064", ClientId = "71064", QueryRequestNum = 50, Api = new UFTApi() };
                    // Demo mode: LoadData makes the trade data, which the scheme's order list reads, without starting the queries.
                    settings.SetItem("UseDemoData", true);
                    try { secu.LoadData(); }
                    finally { settings.Modules.RemoveAll(m => m.Key == "UseDemoData"); }
                    return secu;
                });
            }
        }
    }
}
