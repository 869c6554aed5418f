/*
 * Streams a strategy's live trade log into a text editor by polling. A Trade notification resets
 * the log offset and clears the editor, and for a new trade id it arms a one-shot Timer at once.
 * Each tick fetches the log from backOffset on the timer thread, then on the UI thread appends the
 * text, stores the new offset and rearms after 1 s when text arrived or after 30 s when none did.
 * Text that arrives before the template supplies the editor is buffered. During trading hours a
 * stop-time line is taken from the log and published once when the log next goes quiet.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using ICSharpCode.AvalonEdit;
    using QUABERIX.Core;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// 实时交易日志
    /// </summary>
    [TemplatePart(Name = "PART_outTradePutView", Type = typeof(TextEditor))]
    public class StrategyTradeLogGrid : ComponentBase,IDisposable
    {
        /// <summary>
        /// 交易日志定时器
        /// </summary>
        private Timer tradeLogTask;
        /// <summary>
        /// 策略Id
        /// </summary>
        private string backTradeId;
        /// <summary>
        /// 日志偏移量
        /// </summary>
        private string backOffset;
        /// <summary>
        /// 日志显示的文本框
        /// </summary>
        private TextEditor outTradelogView;
        /// <summary>
        /// 定时器时间
        /// </summary>
        private int timerLoopTime;
        /// <summary>
        /// 请求历史，回放日志时间
        /// </summary>
        private DateTime destSyncTradeDate;
        /// <summary>
        /// 策略开始交易的时间，初始化
        /// </summary>
        private string strStartTime;
        /// <summary>
        /// 策略停止的时间，用于输出日志
        /// </summary>
        private string strStopTime;
        /// <summary>
        /// 策略开始交易的时间
        /// </summary>
        private TimeSpan StartTimeTrade;
        /// <summary>
        /// 策略停止的时间
        /// </summary>
        private TimeSpan StopTimeTrade;


        [MethodImpl(MethodImplOptions.NoInlining)]
        static StrategyTradeLogGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyTradeLogGrid), new FrameworkPropertyMetadata(typeof(StrategyTradeLogGrid)));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategyTradeLogGrid()
        {
            // The idle interval; LoopTimerTask switches between this and 1 s.
            timerLoopTime = 30*1000;
            // The clock check excludes both ends of this window, while log times falling exactly
            // on either end are still accepted.
            StartTimeTrade = DateTime.Parse("09:25:00").TimeOfDay;
            StopTimeTrade = DateTime.Parse("15:05:00").TimeOfDay;
            tradeLogTask?.Dispose();
            // Created disarmed, so nothing polls until LoopTimer is called.
            tradeLogTask = new Timer(TradeLogTask_Callback, null, Timeout.Infinite, Timeout.Infinite);
            // Trade notifications drive the log reset; the StrategyTradeLog registration is the
            // channel later used for the stop-time line.
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, AIRobotTradeNotifyEvent);
            AIRobotContext.RegisterPublish(AIRobotPanel.StrategyTradeLog);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AIRobotTradeNotifyEvent(AIRobotOperation e, object arg3)
        {
            if (e == AIRobotOperation.Trade)
            {
                // Every Trade notification restarts from offset 0, even for the same id, and a
                // response still in flight for the old offset is then discarded in LoopTimerTask.
                backOffset = "0";
                // 开始交易 清空交易日志
                outTradelogView?.Clear();
                string newTradeId = arg3 as string;
                // Only a changed, non-null id arms the timer; for the same id the running loop
                // fetches from offset 0 on its next tick.
                if (backTradeId != newTradeId)
                {
                    backTradeId = newTradeId;
                    if (backTradeId != null)
                    {
                        // 第一次加载交易日志时启动定时器
                        this.LoopTimer(0);
                    }
                }
            }
        }

        /// <summary>
        /// 策略实时日志定时器
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoopTimer(int dueTime = 30000)
        {
            // destSyncTradeDate starts at DateTime.MinValue, so the first call ever and the first
            // call each new day reset the offset and clear the editor.
            if (destSyncTradeDate != DateTime.Today)
            {
                destSyncTradeDate = DateTime.Today;
                backOffset = "0";
                outTradelogView?.Clear();
            }
            // After Dispose the timer is null and polling ends here.
            tradeLogTask?.Change(dueTime, Timeout.Infinite);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TradeLogTask_Callback(object a) { LoopTimerTask(); }


        /// <summary>
        /// 回测结束时间
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void JudgeEndTimeAndOutput(string stratOut)
        {
            // Short text, a colon too near the start, or an unparseable time throws and is
            // swallowed, leaving strStopTime unchanged.
            try
            {
                TimeSpan curTimeSpan = DateTime.Now.TimeOfDay;
                if (curTimeSpan > StartTimeTrade && curTimeSpan < StopTimeTrade)
                {
                    // If the last colon is at index 30, the time is parsed from indices 21 to 28,
                    // and the stop-time token runs from index 10 up to the next space.
                    int pos = stratOut.LastIndexOf(":");
                    TimeSpan tempTimeSpan = DateTime.Parse(stratOut.Substring(pos - 9, 8)).TimeOfDay;
                    if (tempTimeSpan < StartTimeTrade || tempTimeSpan > StopTimeTrade)
                    {
                        return;
                    }

                    int left = pos - 20;
                    string subString = stratOut.Substring(left, stratOut.Length - left);
                    int posSub = subString.IndexOf(" ");
                    string stratTime = subString.Substring(0, posSub);
                    // Overwrites any earlier line, so only the latest qualifying log time waits to
                    // be published.
                    strStopTime = "------------------------------- 策略交易 " + stratTime;
                }
            }
            catch { }
        }

        /// <summary>
        /// 定时器执行事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoopTimerTask()
        {
            // No rearm here: polling stays stopped until a Trade notification arms it again.
            if (backTradeId == null)
            {
                return;
            }
            // Snapshots that let the UI-thread callback tell whether the id or offset changed
            // while the request ran.
            string reqTradeId = backTradeId;
            string reqOffset = backOffset;
            AIRobotApiResult<BackTestLogInfo> ret = AIRobotStatic.Api.GetStrategyTradeLog(reqTradeId, reqOffset);
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Failed responses, and those for a replaced id or offset, are ignored, but the
                // timer is still rearmed below.
                if (ret.ErrorNo == 0 && reqTradeId == backTradeId && reqOffset == backOffset)
                {
                    if (ret.Result.log_content == "" || ret.Result.log_content == null)
                    {
                        // An empty batch after text means the log has gone quiet, and a pending
                        // stop-time line is published once as an Error operation.
                        if (strStopTime != null)
                        {
                            // 输出策略退出时间
                            AIRobotContext.Publish(AIRobotPanel.StrategyTradeLog, AIRobotOperation.Error, strStopTime);
                            strStopTime = null;//输出一次后置为null
                        }
                        timerLoopTime = 30*1000;
                    }
                    else
                    {
                        if (outTradelogView == null)
                        {
                            // Without the editor, text builds up here until OnApplyTemplate
                            // appends it.
                            strStartTime += ret.Result.log_content;
                        }
                        else
                        {
                            outTradelogView.AppendText(ret.Result.log_content);
                        }
                        //判断交易结束的时间
                        if (ret.Result.log_content.Contains(":"))
                        {
                            JudgeEndTimeAndOutput(ret.Result.log_content);
                        }
                        timerLoopTime = 1000;
                    }
                    // The offset is kept exactly as the server returned it, as a string, and sent
                    // back on the next request.
                    backOffset = ret.Result.offset;
                }
                // Rearms after every response, and LoopTimer also applies the daily reset.
                LoopTimer(timerLoopTime);
            }));
        }

        /// <summary>
        /// 释放定时器
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            tradeLogTask?.Dispose();
            // Once this is null, later LoopTimer calls skip rearming.
            tradeLogTask = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            outTradelogView = GetTemplateChild("PART_outTradePutView") as TextEditor;
            // Appends text buffered before the editor existed, then drops the buffer so it is not
            // appended twice.
            if (outTradelogView != null && strStartTime != null)
            {
                outTradelogView.AppendText(strStartTime);
                strStartTime = null;
            }
        }
    }
}
