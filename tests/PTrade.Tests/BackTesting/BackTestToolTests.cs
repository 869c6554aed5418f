using System;
using System.Linq;
using QUABERIX.Engine.BackTesting;
using QUABERIX.Engine.BackTesting.BRINOLIA.Server;
using QUABERIX.Engine.BackTesting.SELDERIA.Server;
using Xunit;

namespace PTrade.Tests.BackTesting
{
    // The back-test tool (025's QuantizationBackTestViewModel, whose QuaberixBacktesting control is WPF) registers
    // the engines as it is made (StrategyEngineManager.GetAvaliableEngines): each engine is made and its manager
    // started, the SELDERIA one loading its strategies and factor categories from the host that the shipped
    // configuration names, the back-test stand-in. Its new-strategy dialog makes the default manager's default
    // strategy, names it and saves it.
    [Collection("Back-test servers")]
    public class BackTestToolTests
    {
        [Fact]
        public void TheToolLoadsTheFactorCategoriesAndMakesADefaultStrategy()
        {
            Assert.NotNull(ShippedBackTestServer.Server);
            Assert.NotEmpty(StrategyEngineManager.GetAvaliableEngines());
            // As the registry makes the SELDERIA engine and starts its manager (other tests of this process point
            // the engine elsewhere and back).
            new SELDERIAStrategyEngine().CreateInstance();
            var manager = new SELDERIAStrategyManager();
            manager.Initialize();
            var roots = manager.GetChildStrategyDirectory(null).ToList();

            // A category of the manager's own under one of them.
            var added = manager.AddStrategyDirectory("我的因子", "3");
            Assert.Equal("我的因子", Assert.Single(manager.GetChildStrategyDirectory("3")).DirectoryName);
            Assert.Equal(roots.Count, manager.GetChildStrategyDirectory(null).Count());
            manager.DeleteStrategyDirectory(added);

            // SELDERIA's default strategy, which it keeps as a strategy of its own.
            var demo = manager.CreateDefaultStrategy(null);
            Assert.Contains(manager.GetStrategies(), s => s.StrategyId == demo.StrategyId && !string.IsNullOrEmpty(s.StrategyContent));

            // The new-strategy dialog (ShowByParam): the default manager's default strategy, named and saved.
            var strategy = StrategyEngineManager.GetDefaultManager().CreateDefaultStrategy();
            strategy.StrategyName = "新策略";
            strategy.StrategyId = StrategyEngineManager.SaveStrategy(strategy);
            Assert.Equal("新策略", StrategyEngineManager.GetDefaultManager().GetStrategy(strategy.StrategyId).StrategyName);
            StrategyEngineManager.GetDefaultManager().Delete(strategy.StrategyId);
        }

        [Fact]
        public void ABrinoliaBackTestReadsTheDayKLinesOfTheQuoteData()
        {
            Assert.NotNull(ShippedBackTestServer.Server);
            var engine = StrategyEngineManager.GetDefaultEngine();
            Assert.IsType<BRINOLIAStrategyEngine>(engine);

            // The three days of the quote data's Shanghai code.
            var days = engine.GetKLineByRange("600000", "SH", new DateTime(2025, 12, 1), new DateTime(2025, 12, 31));
            Assert.Equal(3, days.Count);
        }
    }
}
