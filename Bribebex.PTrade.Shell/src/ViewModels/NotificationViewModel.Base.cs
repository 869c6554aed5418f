/*
 * Shows incoming prompt messages in a notification popup and hides it again after a countdown.
 * Notify puts each message on a blocking queue. A background task takes messages off that queue in
 * order and passes them to HandlePromptMessage, which sets the icon and text and starts a
 * one-second timer. TimerHandler counts CountDown down and calls Close when it reaches zero. Mouse
 * enter pauses the countdown and shows the close button; mouse leave restarts the countdown from
 * its full length. countDownLocker keeps the countdown fields consistent across timer ticks, mouse
 * commands and new messages.
 */
#region 命名空间

using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;

using TORREBEX.WPF.Core;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

using MessageBoxImage = Bribebex.WPF.Core.MessageBoxImage;
using Timer = System.Timers.Timer;

#endregion 命名空间

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// 通知框
    /// </summary>
    public class NotificationViewModel : Plugin
    {
        /// <summary>
        /// Static, so all instances share it. HandlePromptMessage calls from different notification
        /// instances are handled one after another, never at the same time.
        /// </summary>
        protected static object Locker = new object();

        /// <summary>
        /// 已经关闭
        /// </summary>
        protected bool isClose;

        #region 成员变量

        /// <summary>
        /// 定时器
        /// </summary>
        private Timer timer;

        /// <summary>
        /// 消息队列
        /// </summary>
        private readonly BlockingCollection<PromptMessage> promptMessages;

        /// <summary>
        /// Countdown length in seconds, because each timer tick subtracts 1 and ticks come every
        /// 1000 ms. After the constructor runs it is always positive.
        /// </summary>
        private readonly int downTime;

        /// <summary>
        /// 倒计时同步锁
        /// </summary>
        private readonly object countDownLocker = new object();

        #endregion 成员变量

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotificationViewModel(int downTime = 0)
        {
            // The queue is created before the consumer task starts, because that task enumerates
            // it straight away.
            this.promptMessages = new BlockingCollection<PromptMessage>();

            // An argument of 0 means the length comes from the "NotifyDownTime" setting.
            if (downTime == 0)
            {
                this.downTime = SettingService.Read<int>("NotifyDownTime");
            }
            else
            {
                this.downTime = downTime;
            }

            // Any non-positive value, from the argument or the setting (for example -3), falls
            // back to 5 seconds.
            if (this.downTime <= 0)
            {
                this.downTime = 5;
            }
            CountDown = this.downTime;

            // The timer must exist before the consumer starts, because handling a message calls
            // TimerEnable on it.
            this.MakeTimerBySelf();

            this.MakeConsumerByBackground();
        }

        #endregion 构造函数

        #region 属性

        /// <summary>
        /// 通知中
        /// </summary>
        public bool Notifying
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetValue(() => this.Notifying); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetValue(() => this.Notifying, value); }
        }

        /// <summary>
        /// 显示关闭按钮
        /// </summary>
        public bool Checking
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetValue(() => this.Checking); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetValue(() => this.Checking, value); }
        }

        /// <summary>
        /// 消息框
        /// </summary>
        public MessageBoxImage Icon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetValue(() => this.Icon); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetValue(() => this.Icon, value); }
        }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetValue(() => this.Message); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetValue(() => this.Message, value); }
        }

        /// <summary>
        /// 倒计时显示值
        /// </summary>
        public int CountDown
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetValue(() => this.CountDown); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetValue(() => this.CountDown, value); }
        }

        /// <summary>
        /// 是否显示倒计时
        /// </summary>
        public bool IsCountDownShow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetValue(() => this.IsCountDownShow); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetValue(() => this.IsCountDownShow, value); }
        }

        #endregion 属性

        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand
        {
            // Each read builds a new DelegateCommand that wraps the same method.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(this.Close); }
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        public ICommand MouseEnterCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(this.MouseEnter); }
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        public ICommand MouseLeaveCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(this.MouseLeave); }
        }

        #region 方法
        /// <summary>
        /// 关闭
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Close()
        {
            // Setting isClose first makes any later MouseEnter or MouseLeave return early, until
            // the next message clears the flag.
            this.isClose = true;
            this.Notifying = false;
            this.Checking = false;
            // TimerHandler calls Close while it already holds countDownLocker, so Close takes no
            // lock itself.
            this.TimerEnable(false);
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MouseEnter()
        {
            lock (this.countDownLocker)
            {
                // Hovering over a popup that is already closed does not bring it back.
                if (this.isClose)
                {
                    return;
                }
                this.IsCountDownShow = false;
                this.Notifying = true;
                // Checking is also tested in TimerHandler, so a tick that is already in flight is
                // dropped while the pointer is over the popup.
                this.Checking = true;
                this.TimerEnable(false);
            }
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MouseLeave()
        {
            // The flag is checked before the lock is taken, so a close that happens just after
            // this check can still be followed by a restarted countdown.
            if (this.isClose)
            {
                return;
            }
            lock (this.countDownLocker)
            {
                // The countdown restarts from the full length, not from where it stopped. With
                // downTime 5, leaving at 2 seconds left shows 5 again.
                this.CountDown = this.downTime;
                this.IsCountDownShow = true;
                this.Notifying = true;
                this.Checking = false;
                this.TimerEnable(true);
            }
        }

        /// <summary>
        /// 通知消息
        /// </summary>
        /// <param name="promptMessage"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Notify(PromptMessage promptMessage)
        {
            // The collection has no bound, so this call does not wait for the consumer. Messages
            // are shown in the order they were added.
            this.promptMessages.Add(promptMessage);
        }

        /// <summary>
        /// 通过自己实现定时器
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MakeTimerBySelf()
        {
            // The 5000 ms from the constructor is replaced at once by 1000 ms. The timer stays
            // disabled until TimerEnable(true), and its Elapsed event runs on a thread-pool
            // thread.
            this.timer = new Timer(5000);
            this.timer.Interval = 1000;
            this.timer.Elapsed += this.TimerHandler;
        }

        /// <summary>
        /// 通过后台进程从消息队列中获取
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MakeConsumerByBackground()
        {
            Task.Factory.StartNew(() =>
            {
                // Blocks while the queue is empty and resumes as soon as a message is added.
                foreach (var promptMessage in this.promptMessages.GetConsumingEnumerable())
                {
                    lock (Locker)
                    {
                        this.HandlePromptMessage(promptMessage);
                    }
                }
            });
        }

        /// <summary>
        /// 启用或关闭定时器
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TimerEnable(bool a)
        {
            try
            {
                // If enabling or disabling throws, the exception is logged, a new timer is built
                // in its place, and the same request is tried again on that new timer.
                this.timer.Enabled = a;
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                this.MakeTimerBySelf();
                this.TimerEnable(a);
            }
        }

        /// <summary>
        /// 定时器处理方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TimerHandler(object sender, ElapsedEventArgs e)
        {
            lock (this.countDownLocker)
            {
                // A tick already dispatched after the timer was stopped (hover or close) is ignored.
                if (!this.timer.Enabled || this.Checking)
                {
                    return;
                }
                // With downTime 5, five ticks give 4, 3, 2, 1, 0. The popup closes about five
                // seconds after the countdown starts.
                this.CountDown = this.CountDown - 1;
                if (this.CountDown == 0)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// 消息显示方法
        /// </summary>
        /// <param name="promptMessage"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandlePromptMessage(PromptMessage promptMessage)
        {
            // Clears the closed state so mouse commands work again for this message.
            this.isClose = false;
            // Stops the countdown while the icon and text are being replaced.
            this.TimerEnable(false);
            this.Icon = promptMessage.Icon;
            this.HandleMessage(promptMessage.Message);
            lock (this.countDownLocker)
            {
                // If the pointer is over the popup, the new text is shown without starting the
                // countdown. MouseLeave starts it later from the full length.
                if (!this.Checking)
                {
                    this.CountDown = this.downTime;
                    this.IsCountDownShow = true;
                    this.Notifying = true;
                    this.TimerEnable(true);
                }
            }
        }

        /// <summary>
        /// 提示消息的内容处理方式
        /// </summary>
        /// <param name="message"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleMessage(object message)
        {
            // Uses the message's ToString for display text. Subclasses can override this method to
            // format other message types.
            this.Message = message.ToString();
        }

        #endregion 方法
    }
}
