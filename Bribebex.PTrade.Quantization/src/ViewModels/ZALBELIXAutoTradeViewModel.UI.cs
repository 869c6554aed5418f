using System.Threading;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 菜单(workspace)的内容UI
    /// </summary>
    public partial class ZALBELIXAutoTradeViewModel
    {
        /// <summary>
        /// 定时任务
        /// </summary>
        private Timer refreshTimer;
        /// <summary>
        /// 定时任务 - 执行
        /// </summary>
        private void OnTimerTick(object state)
        {
            QueryTradeStatus();
            LoadTemplate();
            StartTimer(30000);
        }

        /// <summary>
        /// 定时任务 - 启动
        /// </summary>
        private void StartTimer(int dueTime = 30000)
        {
            refreshTimer?.Change(dueTime, Timeout.Infinite);
        }
    }
}
