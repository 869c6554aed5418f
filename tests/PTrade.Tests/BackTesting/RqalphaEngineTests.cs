using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Engine.BackTesting;
using QUABERIX.Engine.BackTesting.Rqalpha;
using QUABERIX.Engine.BackTesting.BRINOLIA.Server;
using QUABERIX.Engine.BackTesting.SELDERIA.Server;
using Xunit;

namespace PTrade.Tests.BackTesting
{
    [Collection("Back-test servers")]
    public class RqalphaEngineTests
    {
        [Fact]
        public void EnginesBesideTheProgramAreFoundAndStrategiesSavedByTheirEngine()
        {
            // The server engines are found with the addresses that the program's configuration ships:
            // the back-test stand-in on this machine.
            Assert.NotNull(ShippedBackTestServer.Server);
            var engines = StrategyEngineManager.GetAvaliableEngines();
            Assert.Contains(engines, e => e is RqalphaStrategyEngine);
            Assert.Contains(engines, e => e is SELDERIAStrategyEngine);
            Assert.Contains(engines, e => e is BRINOLIAStrategyEngine);

            var manager = new RqalphaStrategyManager();
            var strategy = manager.CreateDefaultStrategy(null);
            strategy.StrategyName = "均线";
            var id = StrategyEngineManager.SaveStrategy(strategy);
            try
            {
                Assert.Equal("均线", manager.GetStrategy(id).StrategyName);
                strategy.StrategyName = "均线2";
                StrategyEngineManager.UpdateStrategy(strategy);
                Assert.Contains(manager.GetStrategies(), s => s.StrategyId == id && s.StrategyName == "均线2");
            }
            finally
            {
                manager.Delete(id);
            }
            Assert.Null(manager.GetStrategy(id));
        }

        [Fact]
        public void EngineMessagesAreParsedAndSentInBatches()
        {
            var context = new RqalphaContext(null);
            var received = new BlockingCollection<IMessage>();
            context.MessageWrapper.MessageEvent += (o, batch) => batch.ForEach(received.Add);

            context.MessageWrapper.SendMessage("{\"type\":\"Progress\",\"time\":\"2019-01-02T09:30:00\",\"msg\":\"0.25\"}");
            context.MessageWrapper.SendMessage("{\"type\":\"Progress\",\"time\":\"2019-01-02T09:30:00\",\"msg\":\"half\"}");
            context.MessageWrapper.SendMessage("{\"type\":\"Log\",\"time\":\"2019-01-02T09:31:00\",\"msg\":\"buy 600570\\r\\n\"}");
            context.MessageWrapper.SendMessage("{\"type\":9,\"time\":\"2019-01-02T09:32:00\",\"msg\":\"x\"}");

            var messages = new List<IMessage>();
            IMessage message;
            while (messages.Count < 3 && received.TryTake(out message, TimeSpan.FromSeconds(5))) messages.Add(message);
            Assert.Equal(0.25m, Assert.IsType<ProgressMessage>(messages[0]).Progress);
            Assert.Equal("buy 600570", Assert.IsType<LogMessage>(messages[1]).Message);
            Assert.Contains("\"type\":9", Assert.IsType<UnknownMessage>(messages[2]).Message);
            Assert.False(received.TryTake(out message, TimeSpan.FromSeconds(1.5)));
        }
    }
}
