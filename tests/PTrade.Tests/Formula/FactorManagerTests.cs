using System.Linq;
using QUABERIX.Engine.BackTesting;
using QUABERIX.Engine.IQFormula;
using Xunit;

namespace PTrade.Tests.Formula
{
    // The formula engine's strategy store keeps its strategies in the back-testing persist service.
    public class FactorManagerTests
    {
        [Fact]
        public void StrategiesAreSavedListedAndDeletedForThisEngineOnly()
        {
            var manager = new FactorManager();
            manager.Initialize();
            var strategy = manager.CreateDefaultStrategy("stock");
            strategy.StrategyName = "factor";

            string id = manager.Save(strategy);
            Assert.False(string.IsNullOrEmpty(id));
            Assert.Equal(id, strategy.StrategyId);

            // A strategy of another engine in the same store is not one of this manager's.
            BacktestPersistService.GetService(manager.StrategyPersistKey).AddStrategy(new StrategyInfo { StrategyId = id + "-other", StrategyEngine = "other" });

            Assert.Contains(manager.GetStrategies(), s => s.StrategyId == id);
            Assert.DoesNotContain(manager.GetStrategies(), s => s.StrategyId == id + "-other");
            Assert.Equal("factor", manager.GetStrategy(id).StrategyName);

            manager.Delete(id);
            Assert.Null(manager.GetStrategy(id));
            Assert.Empty(manager.GetStrategies().Where(s => s.StrategyId == id));
            BacktestPersistService.GetService(manager.StrategyPersistKey).DeleteStrategy(id + "-other");
        }
    }
}
