using System;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // Order panels read the trading hours, price tick and order limits of a stock type from the
    // TradeParams of the system settings; a period takes its begin time and leaves its end time.
    public class TradeHelperTests
    {
        private const NodeType Node = default(NodeType);

        static TradeHelperTests()
        {
            var item = new ConfigItem { Key = "SHA" };
            item.SetAttribute("STOCK_TYPE", "0");
            item.SetAttribute("EXCHANGE_TYPE", "1");
            item.SetAttribute("trade_time", "09:30-11:30,13:00-15:00");
            item.SetAttribute("price_step", "0.01");
            item.SetAttribute("amount_max", "1000000,300000");
            CoreGlobal.Global.SystemConfig["TradeParams"].Items.Add(item);
        }

        private static bool At(int hour, int minute, int second)
            => CoreGlobal.Run(() => TradeHelper.IsInTradeTime("0", "1", DateTime.Today.Add(new TimeSpan(hour, minute, second)), Node));

        [Fact]
        public void TradingHoursTakeTheBeginAndLeaveTheEnd()
        {
            Assert.True(At(9, 30, 0));
            Assert.True(At(11, 29, 59));
            Assert.False(At(11, 30, 0));
            Assert.False(At(12, 0, 0));
            Assert.True(At(14, 59, 59));
            Assert.False(At(9, 29, 59));
        }

        [Fact]
        public void TheTickAndTheLimitComeFromTheStockType()
        {
            Assert.Equal(0.01, CoreGlobal.Run(() => TradeHelper.GetPriceStep("0", "1", Node)));
            // Two limits: the first for an ordinary order (prop "0"), the second for any other.
            Assert.Equal(1000000, CoreGlobal.Run(() => TradeHelper.GetAmountMax("0", "1", "0", Node)));
            Assert.Equal(300000, CoreGlobal.Run(() => TradeHelper.GetAmountMax("0", "1", "R", Node)));
        }

        [Fact]
        public void AStockTypeWithoutARowOfItsOwnTakesTheShippedDefaults()
        {
            // 026 gives a monitored code the stock class "00" when no stock-info file names it.
            Assert.True(CoreGlobal.Run(() => TradeHelper.IsInTradeTime("00", "2", DateTime.Today.AddHours(10), Node)));
            Assert.False(CoreGlobal.Run(() => TradeHelper.IsInTradeTime("00", "2", DateTime.Today.AddHours(12), Node)));
            Assert.Equal(0.01, CoreGlobal.Run(() => TradeHelper.GetPriceStep("Z", "1", Node)));
            Assert.Equal(100, CoreGlobal.Run(() => TradeHelper.GetAmountStep("00", "2", Node)));
        }
    }
}
