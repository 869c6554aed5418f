/*
 * Stores, lists, updates and deletes strategy records through the backtest persistence service
 * resolved from StrategyPersistKey, and builds a default strategy covering 2018 with fixed engine,
 * content, benchmark and frequency values. Every operation looks the service up again from the
 * same key instead of holding a reference. GetStrategies keeps only records whose engine equals
 * the default strategy's engine. Save gives a strategy a new GUID when its id is null or empty, so
 * a caller can pass a fresh strategy and read the id from the return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Engine.BackTesting;

namespace QUABERIX.Engine.IQFormula
{
    public class FactorManager : DefaultStrategyManager
    {
        public override string StrategyPersistKey => _FieldBase64.label_0;

        public override StrategyInfo CreateDefaultStrategy(string businessType)
        {
            return new StrategyInfo
            {
                StrategyEngine = _FieldBase64.label_32,
                StrategyContent = _FieldBase64.label_54,
                Benchmark = _FieldBase64.label_642,
                StartDate = new DateTime(2018, 1, 1),
                EndDate = new DateTime(2018, 12, 31),
                Frequency = _FieldBase64.label_668
            };
        }

        public override void Delete(string strategyId)
        {
            BacktestPersistService.GetService(StrategyPersistKey).DeleteStrategy(strategyId);
        }

        public override IEnumerable<StrategyInfo> GetStrategies()
        {
            // The engine filter applies only to this listing, so a record saved under the same key
            // with a different engine is hidden here but still returned by GetStrategy and removed
            // by Delete.
            return BacktestPersistService.GetService(StrategyPersistKey).GetStrategies()
                .Where(o => o.StrategyInfo.StrategyEngine == _FieldBase64.label_32)
                .Select(o => o.StrategyInfo);
        }

        public override StrategyInfo GetStrategy(string strategyId)
        {
            // The null-conditional makes this return null instead of throwing when the service
            // returns no record for the id.
            return BacktestPersistService.GetService(StrategyPersistKey).GetStrategy(strategyId)?.StrategyInfo;
        }

        public override string Save(StrategyInfo strategy)
        {
            // This writes the new id onto the caller's object, so the passed strategy and the
            // return value carry the same id.
            if (string.IsNullOrEmpty(strategy.StrategyId))
            {
                strategy.StrategyId = Guid.NewGuid().ToString();
            }

            BacktestPersistService.GetService(StrategyPersistKey).AddStrategy(strategy);

            return strategy.StrategyId;
        }

        public override void Update(StrategyInfo strategy)
        {
            BacktestPersistService.GetService(StrategyPersistKey).UpdateStrategy(strategy);
        }
    }
}
