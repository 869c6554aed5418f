/*
 * Runs a strategy backtest on a remote service through BRINOLIAStatic.Api and turns its progress
 * into engine events. StartBacktest asks the service to build the strategy, keeps the returned
 * execute id and file path, and arms a one-shot one-second timer. Each tick pulls new details,
 * records and console log from saved offsets, queues them as messages in _messages and sends them
 * in one OnMessageEvent call. Ticks re-arm the timer until the service reports the end, then queue
 * a profile and call StopBacktest, which sends the accumulated details (sorted by time) and daily
 * records as a ResultMessage.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using QUABERIX.Core;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class BRINOLIAStrategyEngine : BaseStrategyEngine
    {
        #region 成员
        /// <summary>
        /// 当前策略回测ID
        /// </summary>
        private string _backtestId;
        /// <summary>
        /// 当前策略引擎动态库文件完整名(绝对路径+文件名)
        /// </summary>
        private string _engineProcess;
        /// <summary>
        /// 当前策略文件完整名(绝对路径+文件名)
        /// </summary>
        private string _strategyProcess;
        /// <summary>
        /// 内部超时器
        /// </summary>
        private System.Threading.Timer _timer;
        /// <summary>
        /// 策略详细日志偏移量
        /// </summary>
        private int _detailOffset;
        /// <summary>
        /// 策略打印日志偏移量
        /// </summary>
        private int _logOffset;
        /// <summary>
        /// 策略自定义记录偏移量
        /// </summary>
        private int _recordOffset;
        /// <summary>
        /// 回测启动时间
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// 消息队列
        /// </summary>
        private ConcurrentQueue<IMessage> _messages;
        /// <summary>
        /// Every detail received since InitTimer; StopBacktest copies it into the result.
        /// </summary>
        private List<StrategyDetailInfo> _details;
        /// <summary>
        /// One entry per date per tick, appended without merging, so a date whose records arrive
        /// over several ticks appears in several entries.
        /// </summary>
        private List<DailyRecord> _dailyRecords;
        private StrategyInfo _strategyInfo;
        #endregion

        public BRINOLIAStrategyEngine()
        {
            // IncludeSubop may be added to these flags later by Initialize.
            ExtraAbility = StrategyEngineAbility.SinglePositionFilter
                | StrategyEngineAbility.PrivatePosition
                | StrategyEngineAbility.IgnoreInSessionGuarded;
            // Filled during a tick and drained at its end, so each tick sends its messages as one
            // batch.
            _messages = new ConcurrentQueue<IMessage>();
            _details = new List<StrategyDetailInfo>();
            _dailyRecords = new List<DailyRecord>();
        }

        /// <summary>
        /// Resets the offsets and accumulated lists so a new run reads the service from the start.
        /// The timer is created disarmed and then set to fire once after 1000 ms with no period;
        /// each tick re-arms it only after its own work, so ticks do not overlap.
        /// </summary>
        private void InitTimer()
        {
            _detailOffset = 0;
            _logOffset = 0;
            _recordOffset = 0;
            _details.Clear();
            _dailyRecords.Clear();
            _timer?.Dispose();
            _timer = new System.Threading.Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            _timer.Change(1000, Timeout.Infinite);
        }

        /// <summary>
        /// Change on a timer already disposed by StopBacktest throws ObjectDisposedException, which
        /// is swallowed here.
        /// </summary>
        private void ResetTimer()
        {
            try
            {
                _timer?.Change(1000, Timeout.Infinite);
            }
            catch
            {
            }
        }

        private void DisposeTimer()
        {
            _timer?.Dispose();
        }

        private async void TimerCallback(object a)
        {
            var isEnd = false;
            var stopBacktest = false;
            // Details are read from _detailOffset and the returned Offset becomes the next start.
            // IsEnd is only noted here: records and log are still fetched in this tick so the last
            // data is sent before stopping.
            var proResult = await BRINOLIAStatic.Api.GetBacktestInfo(_backtestId, _detailOffset);
            // A null response or nonzero ErrorNo leaves the offset unchanged, so the same range is
            // requested again on the next tick.
            if (proResult?.ErrorNo == 0)
            {
                if (proResult.IsEnd)
                {
                    isEnd = true;
                }
                foreach (var d in proResult.GetDetails())
                {
                    _messages.Enqueue(new DetailMessage(d));
                    _details.Add(d);
                }
                _detailOffset = proResult.Offset;
            }
            var recordResult = await BRINOLIAStatic.Api.GetRecordInfo(_backtestId, _recordOffset);
            if (recordResult?.ErrorNo == 0)
            {
                _recordOffset = recordResult.Offset;
                // Each of the three lists is grouped by calendar date, dropping the time of day.
                var records = recordResult.Records.GroupBy(d => d.DateTime.Date);
                var signals = recordResult.Signals.GroupBy(d => d.DateTime.Date);
                var announcements = recordResult.Announcements.GroupBy(d => d.DateTime.Date);
                // Dates from all three groups are joined; for example, records on one day and
                // signals on the next give two DailyRecords, each with empty lists for the kinds
                // it lacks.
                foreach (var date in records.Select(d => d.Key).Union(signals.Select(d => d.Key)).Union(announcements.Select(d => d.Key)))
                {
                    var dailyRecord = new DailyRecord();
                    dailyRecord.DateTime = date;
                    // FirstOrDefault yields null for a date missing from this group, replaced by
                    // an empty sequence.
                    dailyRecord.Records.AddRange(records.FirstOrDefault(d => d.Key == date) ?? Enumerable.Empty<RecordInfo>());
                    dailyRecord.Signals.AddRange(signals.FirstOrDefault(d => d.Key == date) ?? Enumerable.Empty<SignalInfo>());
                    dailyRecord.Announcements.AddRange(announcements.FirstOrDefault(d => d.Key == date) ?? Enumerable.Empty<AnnouncementInfo>());
                    _dailyRecords.Add(dailyRecord);
                }
            }
            var logResult = await BRINOLIAStatic.Api.GetExecuteLog(_backtestId, _logOffset);
            if (logResult?.ErrorNo == 0)
            {
                //解析console中的日志，并附加上发生的时间戳
                foreach (var line in ConvertLogToMessages(logResult.Data).Select(d => new LogMessage(d.Item1, d.Item2)))
                {
                    // This marker text in any log line raises a ForceStop debug event after all of
                    // this tick's lines are queued; polling itself stops only when the service
                    // reports the end.
                    if (line.Message.Contains("平台强制终止策略执行"))
                    {
                        stopBacktest = true;
                    }
                    _messages.Enqueue(line);
                }
                _logOffset = logResult.Offset;
            }
            if (stopBacktest)
            {
                //发送强制退出消息
                var debugInfo = new DebugMessage(DebugStatus.ForceStop, string.Empty);
                debugInfo.Params.Add(BackTestConstants.StrategyCode, _backtestId);
                //添加脚本文件路径
                debugInfo.Params.Add(BackTestConstants.StrategyPath, _strategyProcess);
                //添加策略动态库文件路径
                debugInfo.Params.Add(BackTestConstants.EnginePath, _engineProcess);
                OnDebugEvent(debugInfo);
            }
            if (isEnd)
            {
                var profileResult = await BRINOLIAStatic.Api.GetExecuteProfile(_backtestId);
                if (profileResult?.ErrorNo == 0)
                {
                    var profile = new ProfilerMessage(DateTime.Now, profileResult.Data);
                    _messages.Enqueue(profile);
                }
                else
                {
                    // When the profile cannot be fetched an empty profile message is queued
                    // instead, so a finished run always sends a ProfilerMessage.
                    var spacer = new ProfilerMessage(DateTime.Now, string.Empty);
                    _messages.Enqueue(spacer);
                }
            }
            //合并所有消息数据并统一发送
            var messages = new List<IMessage>(_messages.Count);
            while (_messages.TryDequeue(out var message))
            {
                messages.Add(message);
            }
            // Sent on every tick, even when nothing new arrived and the list is empty.
            OnMessageEvent(messages);
            if (isEnd)
            {
                StopBacktest();
            }
            else
            {
                ResetTimer();
            }
        }
        /// <summary>
        /// Falls back to today's midnight when the text cannot be parsed.
        /// </summary>
        private static DateTime ParseTime(string a)
        {
            DateTime time;
            if (DateTime.TryParse(a, out time))
            {
                return time;
            }
            return DateTime.Now.Date;
        }

        /// <summary>
        /// 解析输入策略执行记录并转换为消息流
        /// 2019-01-23 10:30:58.606 信息: ERR
        /// 2019-01-23 10:30:58.627[生成交易计划] Exchange[ExchCode]:MarketCode    ExchID:159706299389417424 /Qid:159706299387220784
        /// </summary>
        /// <param name="log">待解析的多行日志文件</param>
        /// <returns>最终提交给客户端的消息队列</returns>
        private IEnumerable<Tuple<DateTime, string>> ConvertLogToMessages(string log)
        {
            // Length of the "yyyy-MM-dd HH:mm:ss" part of a timestamp, without milliseconds.
            const int MINLEN = 19;
            log = log.Trim();
            if (string.IsNullOrWhiteSpace(log))
            {
                yield break;
            }
            // Matches a millisecond timestamp at the start of any line (Multiline), plus following
            // whitespace and an optional '[', which is cut from the message text.
            var reg = new Regex(@"^\d{4}-\d{2}-\d{2} \d{2}\:\d{2}\:\d{2}\.\d{3}(\s){0,}\[?", RegexOptions.Multiline);
            var matches = reg.Matches(log);
            var start = 0;
            var current = DateTime.MinValue;
            var skip = MINLEN;
            foreach (Match item in matches)
            {
                // Only the first 19 characters are parsed, so message times carry no milliseconds;
                // an unparsable time falls back to now.
                var logTime = item.Value.Substring(0, MINLEN).Trim();
                if (!DateTime.TryParse(logTime, out var t))
                {
                    t = DateTime.Now;
                }
                var end = item.Index;
                // A match at the very start only sets the time and skip length, since no text
                // precedes it. If the log does not start with a timestamp, the leading text is
                // emitted with DateTime.MinValue and its first 19 characters dropped, or skipped
                // when shorter.
                if (end == 0)
                {
                    current = t;
                    skip = item.Value.Length;
                    continue;
                }
                Tuple<DateTime, string> message = null;
                try
                {
                    // The text is the span from the end of the previous match up to this
                    // match, tagged with the previous match's time. A failing substring skips that
                    // entry silently.
                    message = new Tuple<DateTime, string>(current, log.Substring(start + skip, (end - start) - skip).Trim());
                }
                catch
                {
                }
                if (message != null)
                {
                    yield return message;
                }
                current = t;
                start = end;
                skip = item.Value.Length;
            }
            // Emits the text after the last timestamp. With no timestamps at all, nothing is
            // returned. Example: "2019-01-23 10:30:58.606 A" then a line "2019-01-23 10:30:59.000
            // [B" yields "A" at 10:30:58 and "B" at 10:30:59.
            if (current != DateTime.MinValue)
            {
                Tuple<DateTime, string> message = null;
                try
                {
                    message = new Tuple<DateTime, string>(current, log.Substring(start + skip).Trim());
                }
                catch
                {
                }
                if (message != null)
                {
                    yield return message;
                }
            }
        }

        public override void Initialize()
        {
            var api = QuaberixContext.GetConfig("QUABERIX.Engine.BackTesting.UrlApi");
            var port = QuaberixContext.GetConfig("QUABERIX.Engine.BackTesting.UrlPort");
            // IncludeSubop is added when the setting is "true", missing or unparsable; only an
            // explicit false leaves it off.
            if (bool.TryParse(QuaberixContext.GetConfig("QUABERIX.Engine.BackTesting.IncludeSubop")?.ToLower(), out var back))
            {
                if (back)
                {
                    ExtraAbility |= StrategyEngineAbility.IncludeSubop;
                }
            }
            else
            {
                ExtraAbility |= StrategyEngineAbility.IncludeSubop;
            }//默认采集下单的子报盘
            // Report URL template with {0} for the id; trimming the trailing '/' avoids a double
            // slash before the path.
            SetConfig($"QUABERIX.Engine.BackTesting.BRINOLIA.Backtest.Report", $"{api.TrimEnd('/')}/strategy/generate-report?id={{0}}");
            SetConfig($"QUABERIX.Engine.BackTesting.BRINOLIA.Backtest.Detail", "/{0}/details.csv");
            BRINOLIAStatic.Api.Initialize(api, port);
        }

        /// <summary>
        /// Runs one backtest: the service builds the strategy's plan, and once it is accepted the
        /// details, records and logs of its run are polled each second until it ends. A refused plan
        /// is reported as a critical debug message.
        /// </summary>
        public override async void StartBacktest(StrategyInfo strategy)
        {
            IsRunning = true;
            _strategyInfo = strategy;
            _startTime = DateTime.Now;
            // The strategy is passed with an as cast, so a strategy of another type is passed as
            // null.
            var response = await BRINOLIAStatic.Api.BuildStrategy(strategy as BRINOLIAStrategyInfo);
            if (response.ErrorNo != 0)
            {
                IsRunning = false;
                OnDebugEvent(new DebugMessage(DebugStatus.Critical, $"{response.ErrorNo}-{response.ErrorInfo}"));
                return;
            }
            _backtestId = response.ExecuteId;
            _strategyProcess = response.FilePath;
            // Started only after _backtestId and _strategyProcess are set, because every tick
            // reads them.
            InitTimer();
        }

        /// <summary>
        /// Sends a closing log message, then disposes the timer so no further tick is scheduled.
        /// </summary>
        public override void StopBacktest()
        {
            OnMessageEvent(new[] { new LogMessage(DateTime.Now, "策略回测任务已结束,正在聚合策略执行日志...") });
            DisposeTimer();
            IsRunning = false;
            var result = new ResultMessage(DateTime.Now);
            // Measured from StartBacktest, so it includes the time spent building the strategy.
            result.CostTime = (DateTime.Now - _startTime).TotalSeconds;
            result.StrategyInfo = _strategyInfo;
            // The lists are copied, so clearing them in a later InitTimer does not change a result
            // already sent.
            result.Details = new List<StrategyDetailInfo>(_details);
            result.DailyRecords = new List<DailyRecord>(_dailyRecords);
            // Details are ordered by time.
            result.Details.Sort((a, b) => a.DateTime.CompareTo(b.DateTime));
            OnResultEvent(result);
        }
        public void Dispose()
        {
            // Same effect as DisposeTimer.
            _timer?.Dispose();
        }

        /// <summary>
        /// Each new instance runs Initialize, which also calls BRINOLIAStatic.Api.Initialize again
        /// with the configured address and port.
        /// </summary>
        public override BaseStrategyEngine CreateInstance()
        {
            var e = new BRINOLIAStrategyEngine();
            e.Initialize();
            return e;
        }

        public override IList<StrategyKLineInfo> GetKLineByRange(string prodCode, string marketCode, DateTime startDateTime, DateTime endDateTime)
        {
            var klines = new List<StrategyKLineInfo>();
            // Blocks the caller on the asynchronous request until it completes.
            var response = BRINOLIAStatic.Api.GetKLineResponse(prodCode, marketCode, startDateTime, endDateTime).Result;
            // Any failure returns an empty list rather than null.
            if (response == null || response.ErrorNo != 0 || response.Sources == null)
            {
                return klines;
            }
            foreach (var kline in response.Sources)
            {
                var k = new StrategyKLineInfo();
                // Precision is fixed at 2 for every bar; only price, balance and time fields are
                // copied from the source.
                k.PricePricesion = 2;
                k.Balance = kline.Balance;
                k.ClosePrice = kline.ClosePrice;
                k.DateTime = kline.DateTime;
                k.HighPrice = kline.HighPrice;
                k.LowPrice = kline.LowPrice;
                k.OpenPrice = kline.OpenPrice;
                klines.Add(k);
            }
            return klines;
        }
    }
}
