using System;
using System.Linq;
using BackTestServer;
using Bribebex.PBOXFAST.Infrastructure.Quotes;
using Newtonsoft.Json;
using QUABERIX.Core;
using QUABERIX.Engine.BackTesting;
using QUABERIX.Engine.BackTesting.BRINOLIA.Server;
using Xunit;

namespace PTrade.Tests.BackTesting
{
    // The back-test stand-in where the shipped default configuration, loaded as the login loads it, points
    // the server engines. The BRINOLIA session is fixed by the first Initialize of the process: the
    // tests' user on this one server.
    internal static class ShippedBackTestServer
    {
        public static readonly BackTestStandInServer Server = Start();

        private static BackTestStandInServer Start()
        {
            ShippedDefaultConfiguration.Ensure();
            QuoteInitializer.Initialize();
            QuaberixContext.SetConfig("QUABERIX.Engine.BackTesting.UrlPort", "tester");
            return new BackTestStandInServer(new Uri(QuaberixContext.GetConfig("QUABERIX.Engine.BackTesting.UrlApi")).Port).Start();
        }
    }

    // The login reads Configuration\ConfigurationFile\DefaultConfiguration.xml under its Windows name,
    // which Mono takes as one file name: on Windows both are the shipped file. Every test that runs the
    // login's QuoteInitializer.Initialize (once a process) calls Ensure first.
    internal static class ShippedDefaultConfiguration
    {
        static ShippedDefaultConfiguration()
        {
            var folder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration");
            System.IO.File.Copy(System.IO.Path.Combine(folder, "ConfigurationFile", "DefaultConfiguration.xml"),
                System.IO.Path.Combine(folder, "ConfigurationFile\\DefaultConfiguration.xml"), true);
        }

        public static void Ensure()
        {
        }
    }

    // The BRINOLIA client against the stand-in server on this machine, where the shipped settings point.
    [Collection("Back-test servers")]
    public class BrinoliaClientTests
    {
        public BrinoliaClientTests()
        {
            Assert.NotNull(ShippedBackTestServer.Server);
            new BRINOLIAStrategyEngine().Initialize();
        }

        private static BRINOLIAStrategyInfo NewStrategy(string name)
        {
            return new BRINOLIAStrategyInfo
            {
                StrategyName = name,
                StartDate = new DateTime(2019, 1, 2),
                EndDate = new DateTime(2019, 6, 28),
                Benchmark = "000300.SH",
                StrategyContent = "def init(context): pass"
            };
        }

        [Fact]
        public void ManagerSavesUpdatesListsAndDeletesStrategies()
        {
            var manager = new BRINOLIAStrategyManager();
            var id = manager.Save(NewStrategy("网格"));
            Assert.False(string.IsNullOrEmpty(id));

            var saved = (BRINOLIAStrategyInfo)manager.GetStrategy(id);
            Assert.Equal("网格", saved.StrategyName);
            Assert.Equal(new DateTime(2019, 1, 2), saved.StartDate);
            Assert.Equal("tester", saved.UserId);
            Assert.Equal("BRINOLIA", saved.StrategyEngine);

            // An update with parameters: the list still holds the strategy.
            saved.Params.Add(new StrategyParam(StrategyParamType.LiveParam, StrategyValueType.Int, string.Empty, "period", 20, "days"));
            manager.Update(saved);
            Assert.Contains(manager.GetStrategiesInDirectory(null), s => s.StrategyInfo.StrategyId == id);

            manager.Delete(id);
            SelderiaClientTests.WaitFor(() => manager.GetStrategies().All(s => s.StrategyId != id));
        }

        [Fact]
        public void BadInputIsRefusedAndErrorRepliesAreShown()
        {
            var manager = new BRINOLIAStrategyManager();
            // A strategy of another engine is refused before anything is sent.
            Assert.Null(manager.Save(new StrategyInfo { StrategyName = "别的引擎" }));

            var reply = BRINOLIAStatic.Api.DeleteStrategy("no-such-id").Result;
            Assert.Equal(1, reply.ErrorNo);
            Assert.Contains("no-such-id", reply.ErrorInfo);

            // The server has no formula resource: its 404 reply becomes an empty formula.
            Assert.Equal(string.Empty, manager.GetQformulaIndex());
        }

        [Fact]
        public void UserVariablesBecomeParameters()
        {
            var strategy = new BRINOLIAStrategyInfo
            {
                UserVariables = "[[\"period\", 20, \"days\"], [\"rate\", 0.1, \"\"], [\"name\", \"ma\", \"\"], [\"on\", true, \"\"], [\"skip\", null, \"\"], [\"short\", 1], 5]"
            };

            Assert.Equal(new[] { "period", "rate", "name", "on" }, strategy.Params.Select(p => p.Key));
            Assert.Equal(new object[] { 20, 0.1m, "ma", true }, strategy.Params.Select(p => p.Value));
            Assert.Equal(StrategyValueType.Decimal, strategy.Params[1].ValueType);
            Assert.Equal("days", strategy.Params[0].Description);

            strategy.UserVariables = "not json";
            Assert.Equal(4, strategy.Params.Count);
        }

        [Fact]
        public void DetailsAreReadByColumnAndPositionsSplitBySide()
        {
            var data = "{\"columns\":[\"pnl\",\"alpha\",\"algorithm_period_return\",\"benchmark_period_return\",\"beta\",\"sharpe\","
                + "\"sortino\",\"excess_returns\",\"max_drawdown\",\"R_ma5\",\"positions\",\"transactions\",\"orders\"],"
                + "\"index\":[\"2019-01-02T00:00:00\"],"
                + "\"data\":[[12.5,0.3,0.02,null,1.1,0,0,0,0.05,7,[{\"symbol\":\"IF1903\",\"type\":\"期货\",\"amount\":2},"
                + "{\"symbol\":\"600570\",\"type\":\"股票\",\"long_amount\":100,\"long_cost_basis\":1000,\"contract_multiplier\":1,\"short_amount\":0}],"
                + "[{\"symbol\":\"600570\",\"amount\":-300}],[]]]}";
            var detail = new StrategyDetailResponse { Data = data }.GetDetails().Single();

            Assert.Equal(new DateTime(2019, 1, 2), detail.DateTime);
            Assert.Equal(12.5, detail.Pnl);
            Assert.Equal(0.3, detail.Alpha);
            Assert.Equal(0.02, detail.AlgorithmPeriodReturn);
            Assert.Equal(0.0, detail.BenchmarkPeriodReturn);
            Assert.Equal("ma5", detail.Records.Single().Key);
            Assert.Equal(7, detail.Records.Single().Value);
            Assert.Equal(new[] { "IF1903:long:2", "600570:long:100" }, detail.Positions.Select(p => p.StockCode + ":" + p.Side + ":" + p.HoldAmount));
            Assert.Equal(10, detail.Positions[1].CostBasis);
            var trade = detail.Transactions.Single();
            Assert.Equal(300, trade.BusinessAmount);
            Assert.Equal("空", trade.BusinessDirection);

            Assert.Empty(new StrategyDetailResponse { Data = "not json" }.GetDetails());
        }

        [Fact]
        public void KLineDaysAreReadFromTheReply()
        {
            // The reply as the service sends it: column names, then rows whose day is yyyyMMdd text.
            var reply = JsonConvert.DeserializeObject<KLineResponse>("{\"data\":{\"fileds\":[\"strDateTime\",\"open\",\"high\",\"low\",\"close\","
                + "\"volume\",\"netChange\",\"positionVolume\"],\"items\":[[\"20190102\",10,11,9,10.5,100,0,0]]}}");

            Assert.Equal(new DateTime(2019, 1, 2), reply.Sources.Single().DateTime);
        }
    }
}
