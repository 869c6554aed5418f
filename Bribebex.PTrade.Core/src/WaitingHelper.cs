/*
 * Turns a wait flag into delayed UI notifications. A caller sets the flag with
 * ChangeWaitStatus(true); a 50 ms background timer notices it, waits up to 500 ms for it to clear,
 * and only then publishes UIWaitingMessage(true) through the event aggregator. The tick keeps
 * blocking for up to 60 s more, then publishes UIWaitingMessage(false) and clears the flag itself.
 * ChangeWaitStatus(false) clears the flag and publishes false at once, which also ends either spin
 * early, while _isProcessing keeps later ticks out while one is still waiting.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using TORREBEX.WPF.Core;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 等待帮助类
    /// </summary>
    public static class WaitingHelper
    {
        #region WaitStatus 变更
        /// <summary>
        /// 等待时间
        /// </summary>
        private static System.Timers.Timer _timer;
        /// <summary>
        /// 是否等待
        /// </summary>
        private static bool _isWaiting;
        /// <summary>
        /// Written by ChangeWaitStatus and by the timer tick, and read from timer threads by the
        /// SpinUntil conditions.
        /// </summary>
        public static bool IsWaiting
        {
            private set
            {
                _isWaiting = value;
            }
            get
            {
                return _isWaiting;
            }
        }

        /// <summary>
        /// 是否处理中
        /// </summary>
        private static bool _isProcessing;
        /// <summary>
        /// Resolved from IoC on every access rather than cached.
        /// </summary>
        public static IEventAggregator EventAggregator
        {
            get
            {
                return IoC.Get<IEventAggregator>();
            }
        }
        /// <summary>
        /// Starts the timer when the type is first used; with no synchronizing object set, Elapsed
        /// runs on thread-pool threads, not the UI thread.
        /// </summary>
        static WaitingHelper()
        {
            _timer = new System.Timers.Timer(50);
            _timer.Elapsed += new ElapsedEventHandler(TimeTick);
            _timer.AutoReset = true;
            _timer.Enabled = true;
        }
      
        #endregion
        /// <summary>
        /// 时间轮询,进行等待状态的判断,循环发送UI线程提示
        /// </summary>
        /// <param name="sender"></param>
        private static void TimeTick(object sender,ElapsedEventArgs e)
        {
            // A tick that finds an earlier tick still inside its spins returns at once; the flag
            // is reset in finally, so an exception cannot block later ticks.
            if (_isProcessing)
            {
                return;
            }

            _isProcessing = true;
            try
            {
                //如果处于等待状态
                if (IsWaiting)
                {
                    LogHelper.LogInfo(string.Format("开始等待：{0}", IsWaiting), "WaitingHelper");
                    //先等待500MS
                    SpinWait.SpinUntil(() => { return !IsWaiting; }, 500);
                    LogHelper.LogInfo(string.Format("第一阶段等待结束：{0}", IsWaiting), "WaitingHelper");

                    //如果500ms超时后,IsWaiting仍然是True,则发送等待提示,并等待60S超时
                    if (IsWaiting)
                    {
                        SendNotification(true);
                        SpinWait.SpinUntil(() => { return !IsWaiting; }, 60000);
                        LogHelper.LogInfo(string.Format("第二阶段等待结束：{0}", IsWaiting), "WaitingHelper");

                        //60S超时后,发送等待取消的信息,并将IsWaiting置为False,这样就解除了整个等待状态
                        SendNotification(false);
                        // Cleared here so the next tick does not start another cycle for the same
                        // wait.
                        IsWaiting = false;
                    }
                }
            }
            finally
            {
                _isProcessing = false;
            }
        }
        /// <summary>
        /// 发送UI通知
        /// </summary>
        /// <param name="status">状态</param>
        private static void SendNotification(bool status)
        {
            EventAggregator.GetEvent<PubSubEvent<UIWaitingMessage>>().Publish(new UIWaitingMessage(status));
        }
      
        /// <summary>
        /// 改变等待状态
        /// </summary>
        /// <param name="status">状态</param>
        public static void ChangeWaitStatus(bool status)
        {
            ////如果不是发送的等待状态,则发送取消等待,并取消状态
            if (!status)
            {
                // Clearing is accepted from any thread and always publishes false, even when no
                // true was sent.
                IsWaiting = status;
                SendNotification(false);
                return;
            }

            // The flag is set only when IsUiThread reports access; otherwise the request is
            // ignored.
            if (IsUiThread())
            {
                IsWaiting = status;
            }
        }
        /// <summary>
        /// 是否UI线程上
        /// </summary>
        /// <returns></returns>
        public static bool IsUiThread()
        {
            // Returns CheckAccess of the current thread's dispatcher, or false when getting it
            // throws InvalidOperationException.
            try
            {
                //判断当前线程是否为UI线程
                if (Dispatcher.CurrentDispatcher != null)
                {
                    return Dispatcher.CurrentDispatcher.CheckAccess();
                }
            }
            catch (InvalidOperationException) { }
            return false;
        }
    }
}
