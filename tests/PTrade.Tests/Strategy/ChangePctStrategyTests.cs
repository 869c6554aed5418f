using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.PTrade.Core;
using PTrade.Tests.PTradeCore;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.Strategy
{
    // The monitor hands each rule the latest snapshot; a change-percent rule fires when the
    // snapshot's change (in percent) meets the set fraction, or when the price sits at a limit.
    public class ChangePctStrategyTests
    {
        private const NodeType Node = default(NodeType);

        internal static ChangePctStrategy AllDay(Action<ChangePctStrategy> set)
        {
            var strategy = CoreGlobal.Run(() => new ChangePctStrategy());
            strategy.StartTime = DateTime.Today;
            strategy.EndTime = DateTime.Today.AddDays(1).AddSeconds(-1);
            set(strategy);
            return strategy;
        }

        private static QuoteSnapshot Snapshot(decimal changePct, decimal last = 10m, decimal up = 11m, decimal down = 9m)
            => new QuoteSnapshot { ChangePct = changePct, LastPrice = last, UpPrice = up, DownPrice = down };

        [Fact]
        public void ASingleConditionFiresFromTheSnapshotsChange()
        {
            var strategy = AllDay(s => { s.TriggerOperator = TriggerOperator.GreatEqual; s.ChangePct = 0.05; });

            Assert.True(strategy.Verify(Snapshot(5.2m), Node));
            Assert.False(strategy.Verify(Snapshot(4.8m), Node));
        }

        [Fact]
        public void AMultiConditionNeedsBothBounds()
        {
            var strategy = AllDay(s =>
            {
                s.IsMultiValid = true;
                s.MultiOneTriggerOperator = TriggerOperator.Great;
                s.MultiOneChangePct = 0.02;
                s.MultiTwoTriggerOperator = TriggerOperator.Less;
                s.MultiTwoChangePct = 0.04;
            });

            Assert.False(strategy.IsSingleValid);
            Assert.True(strategy.Verify(Snapshot(3m), Node));
            Assert.False(strategy.Verify(Snapshot(4.5m), Node));
        }

        [Fact]
        public void ALimitPriceFiresOnlyWhenTheSnapshotHasOne()
        {
            var strategy = AllDay(s => { s.IsChangePct = false; s.IsUpPrice = true; });

            Assert.True(strategy.Verify(Snapshot(10m, last: 11m, up: 11m), Node));
            Assert.False(strategy.Verify(Snapshot(10m, last: 11m, up: 0m), Node));
        }

        [Fact]
        public void OutsideItsHoursTheRuleStaysQuiet()
        {
            var strategy = AllDay(s => { s.TriggerOperator = TriggerOperator.GreatEqual; s.ChangePct = 0.01; });
            strategy.StartTime = strategy.EndTime = DateTime.Now.AddHours(12);

            Assert.False(strategy.Verify(Snapshot(9m), Node));
        }

        [Fact]
        public void AZeroPercentEntrySetsTheThresholdToZero()
        {
            var strategy = AllDay(s => { s.TriggerOperator = TriggerOperator.GreatEqual; s.ChangePct = 0.05; s.ChangePctPercent = 0; });

            Assert.True(strategy.Verify(Snapshot(2m), Node));
        }
    }
}
