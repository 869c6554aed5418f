using SELLAFEN;
using SELLAFEN.AlphaTrade;
using Xunit;

namespace PTrade.Tests.AlphaTrade
{
    // ATTransferringMonitor holds a WPF control (its AlphaTrade container) and the rows' algorithm
    // monitors a WPF dispatcher, so neither loads under Mono; the transfer list's select-all acts
    // through the rows' EnableTrade rule, tested here.
    public class ATTransferringMonitorTests
    {
        [Fact]
        public void ATransferRowCanBeSwitchedOnUnlessItsStockIsHalted()
        {
            var row = new ATTradeMonitorItem { StockCode = "600000" };
            row.EnableTrade = true;
            Assert.True(row.EnableTrade);

            var halted = new ATTradeMonitorItem { StockCode = "600002", StockStatus = StockStatus.Halt };
            halted.EnableTrade = true;
            Assert.False(halted.EnableTrade);
        }
    }
}
