/*
 * Raises a lock after a stretch without mouse movement. A one-second timer samples the cursor, and
 * any change while the service is active resets the idle clock. Once the idle minutes reach the
 * configured timeout, the timer stops and a LockTradeMessage with IsLocked true is published. The
 * timeout is read at start and read again whenever a ConfigChangedMessage names the same setting.
 */
using System;
using System.Timers;
using System.Windows;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 锁服务
    /// </summary>
    public class LockService
    {
        private IEventAggregator eventAggregator = null;
        private Timer timer = null;
        private Point lastPoint;

        private bool isActive = false;
        private int timeout = 0;
        private DateTime lastTime;

        public LockService()
        {
            eventAggregator = IoC.Get<IEventAggregator>();
            // Config messages arrive on a background thread, so the timeout can change while the
            // timer runs, and the next tick uses the new value.
            eventAggregator.GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe(OnConfigChanged, null, ThreadOption.BackgroundThread);
            timer = new Timer(1000);
            timer.AutoReset = true;
            timer.Enabled = false;
            timer.Elapsed += OnTimerElapsed;

            Start();
        }

        public static LockService Instance
        {
            get { return Singleton<LockService>.Instance; }
        }

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            // Seeding lastPoint with the current position keeps the first tick from counting the
            // starting cursor position as movement.
            CheckInput();
            LoadConfig();
            isActive = true;
            lastTime = DateTime.Now;
            timer.Enabled = true;
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            timer.Enabled = false;
        }

        /// <summary>
        /// 操作
        /// </summary>
        public void Active()
        {
            isActive = true;
            lastTime = DateTime.Now;
        }

        /// <summary>
        /// 失效
        /// </summary>
        public void Deactive()
        {
            isActive = false;
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // While Deactive is in force, movement is ignored and idle time runs from the last
            // Start or Active. With a timeout of 5, the first tick at five or more minutes past
            // lastTime locks, and a timeout of 0 locks on the first tick without movement.
            if (isActive && CheckInput())
            {
                lastTime = DateTime.Now;
                return;
            }

            TimeSpan ts = DateTime.Now.Subtract(lastTime);
            if (ts.TotalMinutes >= timeout)
            {
                //锁止
                Stop();
                PublishMessage();
            }
        }

        private Point GetCursorPosition()
        {
            POINT point = new POINT();
            Win32.GetCursorPos(ref point);
            return new Point(point.X, point.Y);
        }

        private bool CheckInput()
        {
            Point cp = GetCursorPosition();

            // Returns true only for a change since the previous sample, and stores the new
            // position for the next comparison.
            if (cp == lastPoint)
            {
                return false;
            }

            //节省资源（缓存上次位置判断位置是否变动）
            lastPoint = cp;
            return true;
        }

        private void PublishMessage()
        {
            LockTradeMessage message = new LockTradeMessage()
            {
                IsLocked = true
            };
            eventAggregator.GetEvent<PubSubEvent<LockTradeMessage>>().Publish(message);
        }

        private void LoadConfig()
        {
            timeout = SettingService.Read<int>(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8716));
        }

        private void OnConfigChanged(ConfigChangedMessage message)
        {
            if (message.ConfigName == lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8716))
            {
                LoadConfig();
            }
        }
    }
}
