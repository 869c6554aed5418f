using System;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Strategy;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Strategy
{
    // A timed rule fires once its time of day has passed, but only while the market trades.
    public class TimeAdvancedStrategyTests
    {
        private const NodeType Node = default(NodeType);

        static TimeAdvancedStrategyTests()
        {
            foreach (var (type, hours) in new[] { ("TOPEN", "00:00-24:00"), ("TSHUT", "00:00-00:00") })
            {
                var item = new ConfigItem { Key = type };
                item.SetAttribute("STOCK_TYPE", type);
                item.SetAttribute("EXCHANGE_TYPE", "9");
                item.SetAttribute("trade_time", hours);
                CoreGlobal.Global.SystemConfig["TradeParams"].Items.Add(item);
            }
        }

        [Fact]
        public void APassedTimeFiresOnlyInTradingHours()
        {
            var open = CoreGlobal.Run(() => new TimeAdvancedStrategy { StockType = "TOPEN", ExchangeType = "9", TriggerTime = DateTime.Today });
            var shut = CoreGlobal.Run(() => new TimeAdvancedStrategy { StockType = "TSHUT", ExchangeType = "9", TriggerTime = DateTime.Today });

            Assert.True(CoreGlobal.Run(() => open.Verify(null, Node)));
            Assert.False(CoreGlobal.Run(() => shut.Verify(null, Node)));
        }
    }
}
