using System;
using System.ComponentModel;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.PBOXFAST.StrategyMonitor.Models;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.StrategyMonitor
{
    // The monitor edits a strategy's parameters through one Property row per attributed member:
    // typed text is converted into the member, and a row follows the switch that its category or
    // visibility attribute names.
    public class PropertyTests
    {
        private static Property Row(ChangePctStrategy strategy, string name)
            => new Property(strategy, TypeDescriptor.GetProperties(strategy)[name]);

        [Fact]
        public void TypedTextIsConvertedIntoTheStrategy()
        {
            var strategy = CoreGlobal.Run(() => new ChangePctStrategy());
            var row = Row(strategy, nameof(ChangePctStrategy.ChangePctPercent));

            row.Value = "5";

            Assert.Equal(0.05, strategy.ChangePct, 6);
            Assert.Equal("涨跌幅(%)", row.DisplayName);
        }

        [Fact]
        public void ARowFollowsItsSwitches()
        {
            var strategy = CoreGlobal.Run(() => new ChangePctStrategy());
            var row = Row(strategy, nameof(ChangePctStrategy.ChangePct));

            strategy.IsChangePct = true;
            strategy.IsChangePctVisible = true;
            Assert.True(row.IsEnabled);
            Assert.True(row.IsVisibility);

            strategy.IsChangePct = false;
            strategy.IsChangePctVisible = false;
            Assert.False(row.IsEnabled);
            Assert.False(row.IsVisibility);
        }

        [Fact]
        public void TextThatIsNoNumberIsRefused()
        {
            var strategy = CoreGlobal.Run(() => new ChangePctStrategy());
            strategy.ChangePct = 0.02;
            var row = Row(strategy, nameof(ChangePctStrategy.ChangePct));

            Assert.ThrowsAny<Exception>(() => row.Value = "abc");
            Assert.Equal(0.02, strategy.ChangePct, 6);
        }
    }
}
