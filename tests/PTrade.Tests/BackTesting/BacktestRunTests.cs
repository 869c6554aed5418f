using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Engine.BackTesting;
using QUABERIX.Engine.BackTesting.BRINOLIA.Server;
using Xunit;

namespace PTrade.Tests.BackTesting
{
    // A back-test as the back-test component (QUABERIX.Component.BackTesting's QuaberixBacktesting, a WPF
    // control) starts it: one of the listed strategies of the engine that the shipped settings choose
    // (StrategyEngineManager's default: the BRINOLIA engine, on the back-test stand-in), run by that engine,
    // whose log and result come back as the component shows them.
    [Collection("Back-test servers")]
    public class BacktestRunTests
    {
        [Fact]
        public void TheChosenEngineRunsAListedStrategyOnTheStandInAndReportsItsResult()
        {
            Assert.NotNull(ShippedBackTestServer.Server);
            var engine = StrategyEngineManager.GetDefaultEngine();
            Assert.IsType<BRINOLIAStrategyEngine>(engine);
            var manager = StrategyEngineManager.GetDefaultManager();
            var id = manager.Save(new BRINOLIAStrategyInfo
            {
                StrategyName = "均线",
                StartDate = new DateTime(2019, 1, 2),
                EndDate = new DateTime(2019, 1, 8),
                Benchmark = "000300.SH",
                StrategyContent = "def init(context): pass"
            });
            var results = new BlockingCollection<ResultMessage>();
            var logs = new ConcurrentQueue<LogMessage>();
            EventHandler<List<IMessage>> onMessages = (o, batch) => batch.OfType<LogMessage>().ToList().ForEach(logs.Enqueue);
            EventHandler<ResultMessage> onResult = (o, result) => results.Add(result);
            engine.MessageEvent += onMessages;
            engine.ResultEvent += onResult;
            try
            {
                engine.StartBacktest(manager.GetStrategies().Single(s => s.StrategyId == id));
                Assert.True(engine.IsRunning);

                Assert.True(results.TryTake(out var done, 20000), "no result");
                Assert.Equal(id, done.StrategyInfo.StrategyId);
                Assert.Equal(new[] { 2, 3, 4, 7, 8 }, done.Details.Select(d => d.DateTime.Day));
                Assert.Contains(logs, l => l.Message.Contains("5 个交易日"));
                Assert.False(engine.IsRunning);

                // A strategy of another engine is refused by the service's plan and ends the run.
                var debug = new BlockingCollection<DebugMessage>();
                engine.DebugEvent += (o, m) => debug.Add(m);
                engine.StartBacktest(new StrategyInfo { StrategyName = "别的引擎" });
                Assert.True(debug.TryTake(out var refused, 20000), "no refusal");
                Assert.Equal(DebugStatus.Critical, refused.Status);
                Assert.False(engine.IsRunning);
            }
            finally
            {
                engine.MessageEvent -= onMessages;
                engine.ResultEvent -= onResult;
                manager.Delete(id);
            }
        }
    }
}
