using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Strategy;
using PTrade.Tests.PTradeCore;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.Strategy
{
    // A turnover rule fires while the code sits at limit-up and the day's turnover is still below
    // the set amount, given in units of 10,000.
    public class QuantityStrategyTests
    {
        private const NodeType Node = default(NodeType);

        static QuantityStrategyTests()
        {
            var item = new ConfigItem { Key = "QTY" };
            item.SetAttribute("STOCK_TYPE", "Q");
            item.SetAttribute("EXCHANGE_TYPE", "9");
            item.SetAttribute("trade_time", "00:00-24:00");
            CoreGlobal.Global.SystemConfig["TradeParams"].Items.Add(item);
        }

        private static QuoteSnapshot Snapshot(decimal last, decimal turnover)
            => new QuoteSnapshot { LastPrice = last, UpPrice = 11m, PreClose = 10m, OpenPrice = 10m, TotalBalance = turnover };

        [Fact]
        public void AtLimitUpItFiresOnlyBelowTheSetTurnover()
        {
            var strategy = CoreGlobal.Run(() => new QuantityStrategy { StockType = "Q", ExchangeType = "9", TotalBalance = 1.5 });

            Assert.True(CoreGlobal.Run(() => strategy.Verify(Snapshot(11m, 14000m), Node)));
            Assert.False(CoreGlobal.Run(() => strategy.Verify(Snapshot(11m, 16000m), Node)));
            Assert.False(CoreGlobal.Run(() => strategy.Verify(Snapshot(10.5m, 14000m), Node)));
        }
    }
}
