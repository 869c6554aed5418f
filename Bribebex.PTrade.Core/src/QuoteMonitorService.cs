/*
 * Monitors quote health by subscribing to snapshots of one index and to quote-server status
 * changes, and publishes QuoteMonitorMessage events or a warning notification when something looks
 * off. A one-second timer counts seconds without snapshots and publishes an error after 60. Each
 * snapshot resets that count, tracks repeats of an unchanged last price, and, when enabled in
 * settings, compares consecutive snapshot timestamps against a configured maximum gap. These
 * checks act only during trade time while quoteStatus is Close. StartMonitor must be called once
 * after construction to wire the handlers and start the timer.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Globalization;
using System.Threading;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 行情监控服务
    /// </summary>
    public class QuoteMonitorService
    {
        /// <summary>
        /// This counts consecutive snapshots whose last price equals the previous one, and resets
        /// on any change.
        /// </summary>
        int errorCount = 0;
        /// <summary>
        /// This starts as Close. HandleQuoteServerChanged switches it between Close and Normal only
        /// on actual transitions.
        /// </summary>
        SessionStatus quoteStatus = SessionStatus.Close;
        decimal lastPrice;
        IEventAggregator EventAggregator;
        System.Timers.Timer timer;
        /// <summary>
        /// 记录秒数（收不到行情）
        /// </summary>
        int secondCount;

        bool isCheckQuoteLate;
        int maxQuoteLate;
        /// <summary>
        /// This holds the previous snapshot's timestamp as an HHmmssfff number, with 0 meaning none
        /// seen yet.
        /// </summary>
        long lastTimeStamp;
        NodeType nodeType;

        /// <summary>
        /// 构造方法
        /// </summary>
        public QuoteMonitorService(NodeType nodeType)
        {
            this.nodeType = nodeType;
            EventAggregator = IoC.Get<IEventAggregator>();
            // The timer is created stopped. Elapsed runs on a thread-pool thread, so secondCount
            // is shared with the snapshot handler, which resets it through Interlocked.
            timer = new System.Timers.Timer() { Interval = 1000 };
            timer.Elapsed += TimeTick;
        }

        /// <summary>
        /// 开始监控
        /// </summary>
        public void StartMonitor()
        {
            // Both settings are read once here and kept current by HandleConfigChanged. The
            // maximum is compared in milliseconds.
            isCheckQuoteLate = SettingService.Read<bool>("SystemSetting/IsMonitorQuote");
            maxQuoteLate = SettingService.Read<int>("SystemSetting/MaxQuoteLaterTime");
            EventAggregator.GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe((msg) =>
            {
                HandleConfigChanged(msg);
            });

            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.OnServerStatusChanged += HandleQuoteServerChanged;
            //全局监控引用上证指数进行测试
            QuoteHelper.SubscribeSnapshot("000001", "XSHG", this);
            timer.Start();
        }

        private void HandleConfigChanged(ConfigChangedMessage msg)
        {
            if (msg.ConfigName == "SystemSetting/IsMonitorQuote")
            {
                isCheckQuoteLate = SettingService.Read<bool>("SystemSetting/IsMonitorQuote");
                // With the timestamp reset, the next snapshot is compared with itself, so turning
                // the check on does not report the gap since the previous check.
                lastTimeStamp = 0;
            }
            if (msg.ConfigName == "SystemSetting/MaxQuoteLaterTime")
            {
                maxQuoteLate = SettingService.Read<int>("SystemSetting/MaxQuoteLaterTime");
            }
        }

        /// <summary>
        /// 1秒1次
        /// </summary>
        private void TimeTick(object sender, ElapsedEventArgs e)
        {
            if (TradeHelper.IsTradeTime("Z", string.Empty, nodeType)
                && quoteStatus == SessionStatus.Close)
            {
                // After 60 ticks without a snapshot, about one minute, an error message is
                // published and the count restarts. The message therefore repeats every minute
                // while no snapshots arrive.
                if (Interlocked.Increment(ref secondCount) >= 60)
                {
                    EventAggregator.GetEvent<PubSubEvent<QuoteMonitorMessage>>().Publish(new QuoteMonitorMessage()
                    {
                        IsQuoteConnected = true,
                        IsQuoteError = true
                    });
                    secondCount = 0;
                }
            }
        }

        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            if (quoteStatus == SessionStatus.Close
                && TradeHelper.IsTradeTime("Z", string.Empty, nodeType))
            {
                // Any snapshot that arrives during the window resets the silent-seconds count.
                Interlocked.Exchange(ref secondCount, 0);
                if (lastPrice == snapshot.LastPrice)
                {
                    errorCount++;
                }
                else
                {
                    errorCount = 0;
                }
                lastPrice = snapshot.LastPrice;
                // Fifty consecutive unchanged prices publish the same error message as silence,
                // and then the count starts over.
                if (errorCount >= 50)
                {
                    EventAggregator.GetEvent<PubSubEvent<QuoteMonitorMessage>>().Publish(new QuoteMonitorMessage()
                    {
                        IsQuoteConnected = true,
                        IsQuoteError = true
                    });
                    errorCount = 0;
                }

                if (isCheckQuoteLate)
                {
                    if (lastTimeStamp == 0)
                    {
                        lastTimeStamp = snapshot.TimeStamp;
                    }
                    DateTime currentTime;
                    // The number is padded to nine digits so that hours before 10 parse; for
                    // example, 93000500 becomes 093000500, which is 09:30:00.500. A failed parse
                    // leaves DateTime.MinValue, whose time of day is zero.
                    DateTime.TryParseExact(snapshot.TimeStamp.ToString().PadLeft(9, '0'), "HHmmssfff", null, DateTimeStyles.None, out currentTime);
                    DateTime previousTime;
                    DateTime.TryParseExact(lastTimeStamp.ToString().PadLeft(9, '0'), "HHmmssfff", null, DateTimeStyles.None, out previousTime);
                    // With a maximum of 3000 and snapshots at 09:30:00.500 and 09:30:04.000, the
                    // 3500 ms gap triggers the warning.
                    if ((currentTime.TimeOfDay - previousTime.TimeOfDay).TotalMilliseconds > maxQuoteLate)
                    {
                        Notification.Warn("当前行情可能存在延时");
                        LogHelper.LogInfo($"指数{snapshot.LastPrice},成交量{snapshot.TotalAmount},当前快照时间戳{snapshot.TimeStamp},前一快照时间戳{lastTimeStamp}", nameof(QuoteMonitorService));
                    }
                    lastTimeStamp = snapshot.TimeStamp;
                }
            }
        }

        /// <summary>
        /// 行情连接状态变化处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="info"></param>
        /// <param name="status"></param>
        private void HandleQuoteServerChanged(object sender, ServerInfo info, SessionStatus status)
        {
            // Only a change from Close to Normal publishes, and it sends both flags as false.
            // Repeated reports of the same status publish nothing.
            if (info != null && info.Status == SessionStatus.Normal && quoteStatus == SessionStatus.Close)
            {
                quoteStatus = SessionStatus.Normal;
                EventAggregator.GetEvent<PubSubEvent<QuoteMonitorMessage>>().Publish(new QuoteMonitorMessage()
                {
                    IsQuoteConnected = false,
                    IsQuoteError = false
                });

            }
            else
            {
                if (info != null && info.Status == SessionStatus.Close && quoteStatus == SessionStatus.Normal)
                {
                    quoteStatus = SessionStatus.Close;
                    // The calling thread is blocked for 5.1 seconds before the message with
                    // IsQuoteConnected true is published.
                    Thread.Sleep(5100);
                    EventAggregator.GetEvent<PubSubEvent<QuoteMonitorMessage>>().Publish(new QuoteMonitorMessage()
                    {
                        IsQuoteConnected = true,
                        IsQuoteError = false
                    });
                }
            }
        }
    }
}
