/*
 * Runs a factor-strategy backtest on a remote service and streams its logs back as message events.
 * StartBacktest launches the remote run without waiting for it; on success the execution id and a
 * start time are stored, and a one-shot timer begins polling. Each QueryLogs call fetches log text
 * from logOffset and splits it into timestamped lines. It queues those lines with any profiler
 * result and flushes the queue as one event. It then re-arms the timer, or, once the service
 * reports the end, calls StopBacktest, which stops the run and emits a result with the elapsed
 * seconds.
 */
using TORREBEX.Log;
using QUABERIX.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    public class SELDERIAStrategyEngine : BaseStrategyEngine
    {
        private string executeId;
        private string strategyId;
        private string taskId;
        private Timer queryTimer;
        /// <summary>
        /// Position reached in the remote log; it is reset to zero when polling starts and replaced
        /// by each successful response's offset, so each poll asks only for newer text.
        /// </summary>
        private int logOffset;
        private DateTime startTime;
        private ConcurrentQueue<IMessage> messageQueue;

        public SELDERIAStrategyEngine()
        {
            ExtraAbility = StrategyEngineAbility.MonitorCount
                | StrategyEngineAbility.RankCount
                | StrategyEngineAbility.Compare;
            messageQueue = new ConcurrentQueue<IMessage>();
        }

        /// <summary>
        /// 引擎初始化
        /// </summary>
        public override void Initialize()
        {
            string iqfapi_host = QuaberixContext.GetConfig("BackTesting.SELDERIA.Server.Config.iqfapi.host");
            string iqfapi_user = QuaberixContext.GetConfig("BackTesting.SELDERIA.Server.Config.iqfapi.user");
            string iqfapi_pass = QuaberixContext.GetConfig("BackTesting.SELDERIA.Server.Config.iqfapi.pass");

            // A missing or empty host falls back to a built-in default; the user falls back the
            // same way below, but the password does not.
            if (string.IsNullOrEmpty(iqfapi_host)) { iqfapi_host = "http://backtest-api.example"; }

            // TrimEnd keeps a trailing slash from doubling, so both "h" and "h/" give
            // "h/AdapterServer/CLICustomExecute".
            SetConfig("ServerConfig", iqfapi_host.TrimEnd('/') + "/AdapterServer/CLICustomExecute");
            SetConfig("ServerConfig_ScriptFile", "bk-complie-config.txt");

            if (string.IsNullOrEmpty(iqfapi_user)) { iqfapi_user = "demo-user"; }

            // The Api is shared through SELDERIAStatic, so every Initialize, including the one run
            // by CreateInstance, passes it the settings again.
            SELDERIAStatic.Api.Initialize(iqfapi_host, iqfapi_user, iqfapi_pass);
        }

        public override BaseStrategyEngine CreateInstance()
        {
            var instance = new SELDERIAStrategyEngine();
            instance.Initialize();
            return instance;
        }

        /// <summary>Runs one backtest of a factor strategy on the remote service.</summary>
        public override void StartBacktest(StrategyInfo strategy)
        {
            IsRunning = true;
            strategyId = strategy.StrategyId;
            // This call is not awaited, so StartBacktest returns before the remote call completes,
            // with IsRunning already true.
            BackTestAsync(strategy);
        }

        private async void BackTestAsync(StrategyInfo strategy)
        {
            ExecuteResponse response = await SELDERIAStatic.Api.ExecuteFactorStrategy(strategy);
            // A nonzero ErrorNo is reported as a Critical debug message "ErrorNo-ErrorInfo", and
            // no polling is started.
            if (response.ErrorNo != 0)
            {
                DebugMessage msg = new DebugMessage(DebugStatus.Critical, $"{response.ErrorNo}-{response.ErrorInfo}");
                OnDebugEvent(msg);
            }
            else
            {
                executeId = response.ExecuteId;
                startTime = DateTime.Now;
                LogQueryTimer();
            }
        }

        public async override void StopBacktest()
        {
            // The stop request runs on a worker thread; the log message, timer disposal and result
            // event follow only after it returns.
            await Task.Run(() => SELDERIAStatic.Api.StopExecuteFactorStrategy(executeId));
            OnMessageEvent(new LogMessage[] { new LogMessage(DateTime.Now, "结束回测") });
            EndQueryTimer();
            IsRunning = false;
            ResultMessage message = new ResultMessage(DateTime.Now);
            // CostTime counts seconds from the successful start response, not from StartBacktest.
            message.CostTime = (DateTime.Now - startTime).TotalSeconds;
            OnResultEvent(message);
        }

        private void LogQueryTimer()
        {
            logOffset = 0;
            queryTimer?.Dispose();
            // The timer is created stopped and armed for a single firing after one second; because
            // there is no period, each poll is scheduled only when the previous one finishes, so
            // polls never overlap.
            queryTimer = new Timer(new TimerCallback(QueryLogs), null, Timeout.Infinite, Timeout.Infinite);
            queryTimer.Change(1000, Timeout.Infinite);
        }

        private void ResetQueryTimer()
        {
            try
            {
                // Failures are swallowed, such as the ObjectDisposedException raised when
                // StopBacktest has already disposed the timer.
                queryTimer.Change(1000, Timeout.Infinite);
            }
            catch
            { }
        }

        private void EndQueryTimer()
        {
            queryTimer?.Dispose();
        }

        private async void QueryLogs(object o)
        {
            bool isEnd = false, hasError = false;

            var executeApi = await SELDERIAStatic.Api.GetExecuteLog(executeId, logOffset);
            // A null response also counts as an error, since null differs from 0; the offset is
            // kept and the timer re-armed, so the same range is requested again.
            if (executeApi?.ErrorNo != 0)
            {
                var message = $"请求错误:ExecuteId:{executeId},ErrorNo:{executeApi?.ErrorNo},ErrorInfo:{executeApi?.ErrorInfo}";
                HsLogger.Instance.LogWarn(message, null);
            }
            else
            {
                foreach (var log in ParseLogLines(executeApi.Data).Select(x => new LogMessage(x.Item1, x.Item2)))
                {
                    // A line with this IndexError text flags an Alert debug event, raised after
                    // the flush; the line itself is still forwarded.
                    if (log.Message.Contains("<type 'exceptions.IndexError'>:list index out of range"))
                    {
                        hasError = true;
                    }
                    messageQueue.Enqueue(log);
                }

                logOffset = executeApi.Offset;
                if (executeApi.IsEnd)
                {
                    //回测结束后获取统计结果
                    var profilerApi = await SELDERIAStatic.Api.GetExecuteProfiler(executeId);
                    // A failed profiler request is skipped, and the run still ends.
                    if (profilerApi.ErrorNo == 0)
                    {
                        ProfilerMessage message = new ProfilerMessage(DateTime.Now, profilerApi.Data);
                        messageQueue.Enqueue(message);
                    }

                    isEnd = true;
                }
            }

            // Everything queued is drained into a single event; nothing is raised when the queue
            // is empty.
            var messages = new List<IMessage>(messageQueue.Count);
            while (messageQueue.TryDequeue(out IMessage message))
            {
                messages.Add(message);
            }

            if (messages.Count > 0)
            {
                OnMessageEvent(messages);
            }

            if (hasError)
            {
                DebugMessage msg = new DebugMessage(DebugStatus.Alert, string.Empty);
                msg.Params.Add("ExecuteId", executeId);
                msg.Params.Add("StrategyId", strategyId);
                msg.Params.Add("TaskId", taskId);
                OnDebugEvent(msg);
            }

            if (isEnd)
            {
                StopBacktest();
            }
            else
            {
                ResetQueryTimer();
            }
        }

        /// <summary>
        /// Splits log text into (time, text) pairs at each timestamp made of a date, a time with
        /// six fractional digits and a space; each text runs from 27 characters past its timestamp
        /// to the next timestamp. With timestamps at 0 and 30, the match at 0 only records its
        /// time, the match at 30 yields that time with characters 27 to 29, and the text after 57
        /// is yielded with the second time.
        /// </summary>
        private IEnumerable<Tuple<DateTime,string>> ParseLogLines(string log)
        {
            // Data must not be null; blank text yields no lines.
            log = log.Trim();
            if (string.IsNullOrWhiteSpace(log))
                yield break;

            var regex = new Regex(@"\d{4}[\-/.]\d{1,2}[\-/.]\d{1,2}[ ]\d{1,2}:\d{1,2}:\d{1,2}.\d{6}[ ]", RegexOptions.Multiline);
            var matches = regex.Matches(log);
            var pos = 0;
            var nextLogTime = DateTime.MinValue;
            foreach (Match match in matches)
            {
                // The first 19 characters hold the date and whole seconds, so fractions are
                // dropped; an unparsable value falls back to the current time.
                if (!DateTime.TryParse(match.Value.Substring(0, 19).Trim(), out DateTime currentLogTime))
                {
                    currentLogTime = DateTime.Now;
                }
                var index = match.Index;
                if (index == 0)
                {
                    nextLogTime = currentLogTime; continue;
                }

                Tuple<DateTime, string> log2 = null;
                try
                {
                    // Skips the 27-character time text; text before the first timestamp, when
                    // there is any, is never yielded.
                    log2 = new Tuple<DateTime, string>(nextLogTime, log.Substring(pos + 27, index - pos - 27).Trim());
                }
                catch { }
                // An out-of-range Substring throws and is caught, which drops just that entry.
                if (log2 != null)
                {
                    yield return log2;
                }
                nextLogTime = currentLogTime;
                pos = index;
            }

            // MinValue means no timestamp matched; otherwise the text after the last timestamp is
            // yielded.
            if (nextLogTime != DateTime.MinValue)
            {
                Tuple<DateTime, string> log3 = null;
                try
                {
                    log3 = new Tuple<DateTime, string>(nextLogTime, log.Substring(pos + 27).Trim());
                }
                catch { }
                if (log3 != null)
                {
                    yield return log3;
                }
            }
        }
    }
}
