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
        public void TheToolLoadsTheFactorCategoriesAndMakesADefaultStrategyAndAnUnnamedCategoryIsRefused()
        {
            Assert.NotNull(ShippedBackTestServer.Server);
            Assert.NotEmpty(StrategyEngineManager.GetAvaliableEngines());
            // As the registry makes the SELDERIA engine and starts its manager (other tests of this process point
            // the engine elsewhere and back).
            new SELDERIAStrategyEngine().CreateInstance();
            var manager = new SELDERIAStrategyManager();
            manager.Initialize();
            var roots = manager.GetChildStrategyDirectory(null).ToList();
            Assert.Contains(roots, c => c.DirectoryId == "1" && c.DirectoryName == "选股策略");

            // A category of the manager's own under one of them; one without a name is refused.
            var added = manager.AddStrategyDirectory("我的因子", "3");
            Assert.Equal("我的因子", Assert.Single(manager.GetChildStrategyDirectory("3")).DirectoryName);
            Assert.Equal(string.Empty, manager.AddStrategyDirectory(string.Empty, null));
            Assert.Equal(roots.Count, manager.GetChildStrategyDirectory(null).Count());
            manager.DeleteStrategyDirectory(added);

            // SELDERIA's default strategy is the service's demo, which it keeps as a strategy of its own.
            var demo = manager.CreateDefaultStrategy(null);
            Assert.Equal("演示策略", demo.StrategyName);
            Assert.Contains(manager.GetStrategies(), s => s.StrategyId == demo.StrategyId && !string.IsNullOrEmpty(s.StrategyContent));

            // The new-strategy dialog (ShowByParam): the default manager's default strategy, named and saved.
            var strategy = StrategyEngineManager.GetDefaultManager().CreateDefaultStrategy();
            strategy.StrategyName = "新策略";
            strategy.StrategyId = StrategyEngineManager.SaveStrategy(strategy);
            Assert.Equal("新策略", StrategyEngineManager.GetDefaultManager().GetStrategy(strategy.StrategyId).StrategyName);
            StrategyEngineManager.GetDefaultManager().Delete(strategy.StrategyId);
        }

        [Fact]
        public void ABrinoliaBackTestReadsTheDayKLinesOfTheQuoteDataAndACodeItLacksReadsNone()
        {
            Assert.NotNull(ShippedBackTestServer.Server);
            var engine = StrategyEngineManager.GetDefaultEngine();
            Assert.IsType<BRINOLIAStrategyEngine>(engine);

            // The three days of the quote data's Shanghai code, each from its day's first and last minute.
            var days = engine.GetKLineByRange("600000", "SH", new DateTime(2025, 12, 1), new DateTime(2025, 12, 31));
            Assert.Equal(3, days.Count);
            Assert.Equal(10.50m, days[0].OpenPrice);
            Assert.Equal(10.91m, days[0].ClosePrice);
            Assert.Equal(10.85m, days[2].ClosePrice);
            Assert.Empty(engine.GetKLineByRange("688888", "SH", new DateTime(2025, 12, 1), new DateTime(2025, 12, 31)));
        }
    }
}
