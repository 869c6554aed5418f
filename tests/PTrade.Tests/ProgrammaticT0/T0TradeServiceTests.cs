using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.ProgrammaticT0;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Fakes;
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
            var secu = Login.LoginTests.LogIn();
            var scheme = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(secu.Api.StrategySchemeEntrust(new StrategySchemeEntrustRequest(secu)
            {
                StrategyNo = 501, SchemeName = "T0",
                SchemeCodeInfos = new List<DayTradeStrategySchemeCodeInfo> { new DayTradeStrategySchemeCodeInfo { SchemeCode = "600000", ExchangeType = "1", ReportAmount = 700, EntrustBS = '2' } }
            })));

            Assert.False(scheme.HasError, scheme.ErrorInfo);
            Assert.Matches("^[0-9]+$", scheme.Response.SchemeNo);
            WithUser(() => secu, new Box(), t0 =>
            {
                t0.QueryStrategyScheme().Wait();
                Assert.Equal(700, t0.GetSchemeAmount("600000"));
            });
        }

        // The dialog the error path shows: it keeps what it was given.
        private sealed class Box : IMessageBox
        {
            public string Message { get; set; }
            public string Caption { get; set; }
            public MessageBoxButton Button { get; set; }
            public MessageBoxImage Icon { get; set; }
        }

        // Runs a job on a service built for the fund account over the counter: the program's shared
        // settings, an event aggregator and the message box the error path asks for.
        private static void WithService(Func<string, object[], object> counter, Box box, Action<T0TradeService> job, string account = "71063") =>
            WithUser(() => new SecuUser { FundAccount = account, ClientId = account, Api = new FakeApi<ISecuApi>(counter).Api }, box, job);

        private static void WithUser(Func<SecuUser> secu, Box box, Action<T0TradeService> job)
        {
            var global = PTradeCore.CoreGlobal.Global;
            var events = new EventAggregator();
            var user = global.SecuUser;
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? events : service == typeof(IMessageBox) ? (object)box : null;
            try
            {
                global.SecuUser = secu();
                job(new T0TradeService());
            }
            finally
            {
                global.SecuUser = user;
                IoC.GetInstance = before;
            }
        }

        private static Task<Reply<T>> Rows<T>(params T[] rows) where T : IResponse, new() => Task.FromResult(new Reply<T> { Result = rows.ToList() });

        // A scheme query that names no account is refused by the counter (the stand-in).
        [Fact]
        public void ASchemeQueryErrorShowsTheCountersText()
        {
            var box = new Box();
            Infrastructure.TradeDataTests.Connect();
            WithUser(() => new SecuUser { FundAccount = "", Api = new UFTApi() }, box, t0 =>
            {
                // The dialog itself needs WPF's Application, which Mono lacks, so the call ends in
                // an exception once the box has its text.
                try { t0.QueryStrategyScheme().Wait(); } catch (AggregateException) { }
            });

            Assert.Contains("names no fund account", box.Message);
            Assert.Equal("查询方案", box.Caption);
        }

        [Fact]
        public void TheHistoryDetailKeepsOnlyRowsFromTheStartDate()
        {
            WithService((method, args) =>
            {
                if (method == "QueryDayTradeStrategyHisFloatIncome")
                    return Rows(new DayTradeStrategyHisFloatIncomeQryResponse { InitDate = 20261201, SchemeNo = "S1" });
                return Rows(
                    new DayTradeStrategyFloatIncomeQryResponse { InitDate = 20261130, SchemeNo = "S1" },
                    new DayTradeStrategyFloatIncomeQryResponse { InitDate = 20261202, SchemeNo = "S1" });
            }, new Box(), t0 =>
            {
                t0.QueryHisStrategyScheme(20261201, 20261210, "S1").Wait();
                t0.QueryHisStrategySchemeDetail(20261201, 20261210, "S1", "600000");

                Assert.Equal(20261201, t0.HisStrategySchemeInfos.Single().InitDate);
                Assert.Equal(20261202, t0.HisStrategySchemeDetailInfos.Single().InitDate);
            });
        }

        [Fact]
        public void TheIncomeCurveAddsEachSchemesDetailIncomeAtTheLastPrice()
        {
            WithService((method, args) =>
            {
                if (method == "QueryStrategySchemeInfo")
                    return Rows(new StrategySchemeInfoQryResponse { SchemeNo = "S1", StrategyNo = 701 }, new StrategySchemeInfoQryResponse { SchemeNo = "S2", StrategyNo = 702 });
                if (method == "QueryStrategySchemeDetail")
                    return ((StrategySchemeDetailQryRequest)args[0]).SchemeNo == "S1"
                        ? Rows(new StrategySchemeDetailQryResponse { SchemeCode = "600063", ExchangeType = "1" })
                        : Rows(new StrategySchemeDetailQryResponse
                        {
                            SchemeCode = "600064", ExchangeType = "1", SellAmount = 1000, SellBalance = 10500,
                            BuyAmount = 1500, BuyBalance = 15000, TodayIncome = 100, TodayFare = 5
                        });
                return method == "QueryStrategySchemeEntrust" ? Rows<StrategySchemeEntrustQryResponse>() : (object)Rows<StrategySchemeDealQryResponse>();
            }, new Box(), t0 =>
            {
                var market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1");
                ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(new QuoteSnapshot { ProdCode = "600064", MarketCode = market, LastPrice = 10.2m });
                t0.QueryStrategyScheme().Wait();
                var other = t0.StrategySchemeInfos[1].TotalIncomeData;
                // The curve starts at the counter's income less fares.
                Assert.Equal(95, other.Single().TotalIncome, 6);

                t0.StrategySchemeInfo = t0.StrategySchemeInfos[0];
                t0.DrawTotalIncomePoint();

                // Sold 10500 less bought 15000, plus the 500 still held at 10.2, less the fare 5.
                Assert.True(SpinWait.SpinUntil(() => other.Count == 2, 5000));
                Assert.Equal(595, other[1].TotalIncome, 6);
            });
        }

        // A scheme detail's status as the counter pushes it on the detail topic.
        private static byte[] DetailStatus(string schemeNo, int strategyNo, string detailNo, char status)
        {
            var packer = new TORREBEX.Communication.T2Packer();
            packer.BeginPack();
            packer.AddField("fund_account");
            packer.AddField("init_date", T2PackerFieldType.Int);
            packer.AddField("scheme_no");
            packer.AddField("strategy_no", T2PackerFieldType.Int);
            packer.AddField("scheme_detail_no");
            packer.AddField("scheme_detail_status", T2PackerFieldType.Char);
            packer.AddValue("71064"); packer.AddValue(20261213); packer.AddValue(schemeNo); packer.AddValue(strategyNo); packer.AddValue(detailNo); packer.AddValue(status);
            packer.EndPack();
            return packer.PackerBuffer;
        }

        // Pushes come on the program's shared T2 connection, pointed here at this class's stand-in,
        // under the topics named in the settings, for the account's own subscriber (an account no
        // other test's service shares). Only strategies above 500 are the T+0 service's: a
        // detail push for another leaves its stock's holding as it was. Entrust pushes are read by
        // the counter API and kept for the selected scheme only.
        [Fact]
        public void SchemePushesRecountTheHoldingAndListTheSelectedSchemesEntrusts()
        {
            var server = Infrastructure.TradeDataTests.Connect();
            var global = PTradeCore.CoreGlobal.Global;
            var settings = global.UserConfig;
            settings.SetItem("SchemeDetailTopic", "t0.detail");
            settings.SetItem("SchemeEntrustTopic", "t0.entrust");
            try
            {
                WithService((method, args) =>
                {
                    if (method == "QueryStrategySchemeInfo")
                        return Rows(new StrategySchemeInfoQryResponse { SchemeNo = "S1", StrategyNo = 701 }, new StrategySchemeInfoQryResponse { SchemeNo = "S2", StrategyNo = 400 });
                    if (method == "OnSchemeEntrustReturn")
                        return new SchemeEntrustReturn { SchemeNo = System.Text.Encoding.ASCII.GetString((byte[])args[0]), EntrustNo = "88", StockCode = "600065", StockName = "s" };
                    if (method == "QueryStrategySchemeEntrust")
                        return Rows<StrategySchemeEntrustQryResponse>();
                    if (method == "QueryStrategySchemeDeal")
                        return Rows<StrategySchemeDealQryResponse>();
                    return ((StrategySchemeDetailQryRequest)args[0]).SchemeNo == "S1"
                        ? Rows(new StrategySchemeDetailQryResponse { InitDate = 20261213, SchemeDetailNo = "11", SchemeCode = "600065", SchemeDetailStatus = '1', ReportAmount = 1000, SellAmount = 400 })
                        : Rows(new StrategySchemeDetailQryResponse { InitDate = 20261213, SchemeDetailNo = "12", SchemeCode = "600066", SchemeDetailStatus = '1', ReportAmount = 500 });
                }, new Box(), t0 =>
                {
                    t0.QueryStrategyScheme().Wait();
                    Assert.Equal(600, t0.GetSchemeAmount("600065"));
                    var account = new Dictionary<string, string> { ["fund_account"] = "71064" };

                    Assert.Equal(1, server.Publish("t0.detail", account, DetailStatus("S2", 400, "12", '3')));
                    Assert.Equal(1, server.Publish("t0.detail", account, DetailStatus("S1", 701, "11", '3')));

                    Assert.True(SpinWait.SpinUntil(() => t0.GetSchemeAmount("600065") == 0, 5000));
                    Assert.Equal(500, t0.GetSchemeAmount("600066"));
                    Assert.Equal('3', t0.StrategySchemeInfos[0].StrategySchemeDetailInfos[0].SchemeDetailStatus);

                    t0.StrategySchemeInfo = t0.StrategySchemeInfos[0];
                    server.Publish("t0.entrust", account, System.Text.Encoding.ASCII.GetBytes("S2"));
                    server.Publish("t0.entrust", account, System.Text.Encoding.ASCII.GetBytes("S1"));
                    Assert.True(SpinWait.SpinUntil(() => t0.EntrustInfos.Any(e => e.SchemeNo == "S1"), 5000));
                    Assert.Equal("88", t0.EntrustInfos.Single().EntrustNo);
                }, "71064");
            }
            finally
            {
                settings.Modules.RemoveAll(m => m.Key == "SchemeDetailTopic" || m.Key == "SchemeEntrustTopic");
            }
        }
    }
}
