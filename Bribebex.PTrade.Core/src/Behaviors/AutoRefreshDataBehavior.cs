/*
 * Refreshes the attached grid's data every 3 seconds through a DispatcherTimer, which starts when
 * the behavior attaches and stops when it detaches.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Bribebex.PTrade.Core.Behaviors
{
    /// <summary>
    /// 自动刷新数据源
    /// </summary>
    public class AutoRefreshDataBehavior : Behavior<GridControl>
    {
        /// <summary>
        /// ApplicationIdle priority makes each tick wait until the UI thread has no other pending
        /// work, so refreshes don't compete with input or rendering.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        protected override void OnAttached()
        {
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Tick += (a, b) =>
            {
                this.AssociatedObject.RefreshData();
            };
            timer.Start();
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            timer.Stop();
        }
    }
}
