using Bribebex.PTrade.Stock.Advance.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// The chase-limit-up-two screen marks a monitor Completed when its order is filled; no later
    /// snapshot or order update may move it on (no second order) until the monitor is reset.
    /// </summary>
    public class ChaseLimitUpTwoMonitorTests
    {
        [Fact]
        public void ACompletedChaseTakesNoOtherStatusUntilItIsReset()
        {
            var info = new ChaseLimitUpTwoMonitorInfo();
            info.StartMonitor();
            info.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Triggered, "委买成功");
            info.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Completed, "委托已成交");

            info.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Triggering, "触买一手数");

            Assert.Equal(ChaseLimitUpTwoMonitorStatus.Completed, info.MonitorStatus);
            Assert.Equal("委托已成交", info.Remark);
            info.ResetMonitor();
            info.StartMonitor();
            Assert.True(info.IsMonitoringStatus);
        }
    }
}
