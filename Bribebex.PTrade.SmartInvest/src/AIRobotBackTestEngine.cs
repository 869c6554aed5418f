/*
 * Runs a remote backtest through AIRobotStatic.Api and reports its progress through events.
 * StartBacktest checks and starts a factor or strategy run, and ContinueBacktest attaches to a run
 * that already exists. Both then arm two one-shot timers. The result timer fetches new detail rows
 * after an offset cursor, adds them to a running list and raises ResultEvent, re-arming itself
 * until an error ends the run. The log timer pages normal log text by logOffset. StopBacktest and
 * EndBacktest dispose both timers, clear BackTesting and publish a final result with IsEnd true,
 * followed by a stock-choose message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bribebex.Core;
using System.Windows;

namespace Bribebex.PTrade.SmartInvest
{
    public class AIRobotBackTestEngine : IDisposable
    {
        /// <summary>
        /// Set on a successful start or continue and cleared only in StopBacktest; while true,
        /// StartBacktest refuses a new run.
        /// </summary>
        bool BackTesting = false;
        string backtestId;
        Timer backTestTimer = null;
        Timer logTimer = null;
        /// <summary>
        /// Paging cursor for result queries, taken from each successful reply; an empty value asks
        /// the service for rows from the beginning.
        /// </summary>
        string offset = "";
        /// <summary>
        /// Log paging cursor kept as a numeric string because int.Parse reads it; it restarts at
        /// "0" for every run.
        /// </summary>
        string logOffset = "";
        /// <summary>
        /// Holds every detail row received during the current run; StartBackTestTimer clears it.
        /// </summary>
        List<BackTestDetailInfo> BackTestDetails = null;
        BackTestType BackType;
        /// <summary>
        /// The first result poll waits twice this many milliseconds: 20000 ms by default, or 2000
        /// ms after ContinueBacktest sets 1000. Every later poll waits a fixed 2000 ms.
        /// </summary>
        int BackTestInterval = 10000;

        public event EventHandler<AIRobotMessage> MessageEvent; //消息推送
        public event EventHandler<AIRobotResultMessage> ResultEvent;// 结果推送
        public event EventHandler<AIRobotMessage> NormalLogEvent;//回测正常日志
        public event EventHandler<AIRobotMessage> ErrorLogEvent;//回测错误日志
        public event EventHandler<StockChooseMessage> StockChooseEvent;//选股消息推送

        /// <summary>
        /// IsOver turns true once logOffset passes 6000, the same limit at which QueryLogThread
        /// stops re-arming. A non-numeric offset and any exception thrown by a handler are
        /// swallowed here.
        /// </summary>
        protected virtual void OnNormalLogEvent(string messages)
        {
            try
            {
                if (BackType == BackTestType.FactorBackTest || BackType == BackTestType.StrategyBackTest)
                {
                    AIRobotMessage e = new AIRobotMessage();
                    e.Time = DateTime.Now.ToString();
                    e.Content = messages;
                    e.IsOver = int.Parse(logOffset) > 6000;
                    NormalLogEvent?.Invoke(this, e);
                }
            }
            catch
            { }
        }

        protected virtual void OnErrorLogEvent(string messages)
        {
            if (BackType == BackTestType.FactorBackTest || BackType == BackTestType.StrategyBackTest)
            {
                AIRobotMessage e = new AIRobotMessage();
                e.Time = DateTime.Now.ToString();
                e.Content = messages;
                ErrorLogEvent?.Invoke(this, e);
            }
        }

        protected virtual void OnMessageEvent(string messages)
        {
            if (BackType == BackTestType.FactorBackTest || BackType == BackTestType.StrategyBackTest)
            {
                AIRobotMessage e = new AIRobotMessage();
                e.Time = DateTime.Now.ToString();
                e.Content = messages;
                MessageEvent?.Invoke(this, e);
            }
        }

        protected virtual void OnResultEvent(AIRobotResultMessage result)
        {
            if (BackType == BackTestType.FactorBackTest || BackType == BackTestType.StrategyBackTest)
            {
                ResultEvent?.Invoke(this, result);

            }
        }

        /// <summary>
        /// This filters on the type it is given, not on BackType, so only the two stock-choose
        /// types reach subscribers.
        /// </summary>
        protected virtual void OnStockChooseEvent(BackTestType type, int no, string info)
        {
            if (type == BackTestType.FactorStockChoose || type == BackTestType.StrategyStockChoose)
            {
                StockChooseMessage m = new StockChooseMessage();
                m.ResultType = type;
                m.ResultNo = no;
                m.ResultInfo = info;
                StockChooseEvent?.Invoke(this, m);
            }
        }

        public AIRobotBackTestEngine()
        {
            offset = "";
            logOffset = "0";
            BackTestInterval = 10000;
            BackTestDetails = new List<BackTestDetailInfo>();
        }

        /// <summary>
        /// Each timer is created disabled (-1) and then armed once with period -1. Every callback
        /// re-arms its own timer only after its work is done, so calls from one timer never
        /// overlap. Old timers are disposed first so a restart leaves no earlier poller running.
        /// </summary>
        public void StartBackTestTimer()
        {
            offset = "";
            logOffset = "0";
            BackTestDetails.Clear();
            backTestTimer?.Dispose();
            backTestTimer = new Timer(BackTestFuture, null, -1, -1);
            backTestTimer.Change(BackTestInterval* 2, -1);
            logTimer?.Dispose();
            logTimer = new Timer(QueryLogThread, null, -1, -1);
            // Log polling starts at once, then repeats every 2000 ms while the run lasts and the
            // offset stays at or below 6000.
            logTimer.Change(0, -1);
        }

        private void ResetBackTestTimer()
        {
            backTestTimer?.Change(2000, -1);
        }

        private void ResetLogTimer()
        {
            logTimer?.Change(2000, -1);
        }

        /// <summary>
        /// A logOffset that is not numeric makes int.Parse throw; the exception is swallowed and
        /// polling stops.
        /// </summary>
        private void QueryLogThread(object a)
        {
            QueryBackTestLog();
            try
            {
                if (int.Parse(logOffset) <= 6000)
                {
                    ResetLogTimer();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Handles one poll by its ErrorNo. 0 adds the new rows; 2 ends the run only when an error
        /// log exists; 3 only reports the text and keeps polling; 1 ends the run as a timeout. Any
        /// other code does nothing and keeps polling.
        /// </summary>
        private void BackTestFuture(object a)
        {
            bool ErrorEnd = false;
            string ErrorInfo = null;
            int ErrorNo = 0;
            AIRobotApiResult<BackTestListInfo> result = null;
            // FactorStockChoose shares the factor query; every other type goes to the strategy
            // query.
            if (BackType == BackTestType.FactorBackTest || BackType == BackTestType.FactorStockChoose)
            {
                result = AIRobotStatic.Api.FactorBackTestQry(backtestId, offset);
            }
            else
            {
                result = AIRobotStatic.Api.StrategyBackTestQry(backtestId, offset);
            }
            if (result.ErrorNo == 0)
            {
                BackTestListInfo d = result.Result;
                offset = d.offset; //同步offset供下次同步
                BackTestDetails.AddRange(d.factor_info_list);
                AIRobotResultMessage m = new AIRobotResultMessage();
                m.IsEnd = false;
                // Subscribers get a copy, so later polls and new runs do not change it.
                m.Details = new List<BackTestDetailInfo>(BackTestDetails);
                // AddDetails holds only this poll's rows, while Details holds the whole run so
                // far.
                m.AddDetails = d.factor_info_list;
                OnMessageEvent("智能投顾回测同步成功!");
                OnResultEvent(m);
            }
            else if (result.ErrorNo == 2)
            {
                OnMessageEvent("智能投顾回测报错!原因:" + result.ErrorInfo);
                // GetBacktestErrorLog returns false when an error log is found. Only in that case
                // does the run end with ErrorNo 2; otherwise polling continues.
                if (!GetBacktestErrorLog())
                {
                    ErrorEnd = true;
                    ErrorInfo = "回测报错!请检查参数设置!";
                    ErrorNo = 2;
                    OnMessageEvent("回测报错!请检查参数设置!");
                }
            }
            else if (result.ErrorNo == 3)
            {
                OnMessageEvent(result.ErrorInfo);
            }
            else if (result.ErrorNo == 1)
            {
                ErrorEnd = true;
                ErrorInfo = "回测超时!请重试!";
                ErrorNo = 1;
                OnMessageEvent("智能投顾回测同步失败!原因:" + result.ErrorInfo);
            }
            if (ErrorEnd)
            {
                if (BackType == BackTestType.FactorBackTest || BackType == BackTestType.StrategyBackTest)
                {
                    // The whole error log, read from offset "0", goes to ErrorLogEvent before the
                    // stop. It is sent only for the two backtest types.
                    var normalLog = AIRobotStatic.Api.GetStrategyBacktestErrorLog(strategyType, backtestId, "0");
                    if (normalLog.ErrorNo == 0)
                    {
                        OnErrorLogEvent(normalLog.Result.log_content);
                    }
                }
                StopBacktest(ErrorNo, ErrorInfo);
            }
            else
            {
                // A poll that did not end the run re-arms the timer for 2000 ms.
                ResetBackTestTimer();
            }
        }

        /// <summary>
        /// Joins an existing backtest id without a check call and without testing BackTesting. It
        /// sets strategyType to true and shortens the first poll to 2000 ms. It returns true in
        /// every case.
        /// </summary>
        public bool ContinueBacktest(string backtestId, BackTestType type)
        {
            BackType = type;
            BackTestInterval = 1000;
            OnMessageEvent("智能投顾启动回测任务成功!");
            this.backtestId = backtestId;
            BackTesting = true;
            strategyType = true;
            StartBackTestTimer();
            return true;
        }

        /// <summary>
        /// Passed as the first argument to both log queries. It is false by default, and only
        /// ContinueBacktest sets it to true.
        /// </summary>
        bool strategyType = false;

        /// <summary>
        /// Returns null after raising failure messages when a run is already active or the check
        /// call fails. On success it returns the check result, whose backtest_id becomes the id
        /// that is polled.
        /// </summary>
        public AIRobotApiResult<BackTestIdlInfo> StartBacktest(BackTestInfo info, BackTestType type, List<TradeFactorKeyValue> tradeParam=null)
        {
            if (BackTesting)
            {
                OnStockChooseEvent(type, -1, "回测失败!智能投顾正在回测中!");
                OnMessageEvent("智能投顾回测启动失败!原因:智能投顾正在回测中!");
                return null;
            }
            BackType = type;
            AIRobotApiResult<BackTestIdlInfo> result = null;
            if (BackType == BackTestType.FactorBackTest || BackType == BackTestType.FactorStockChoose)
            {
                result = AIRobotStatic.Api.FactorBackTestCheck(info);
                if (result.ErrorNo == 0)
                {
                    AIRobotStatic.Api.FactorBackTestStart(info, result.Result.backtest_id, "智能投顾多因子回测");
                }
            }
            else
            {
                result = AIRobotStatic.Api.StrategyBackTestCheck(info);
                if (result.ErrorNo == 0)
                {
                    AIRobotStatic.Api.StrategyBackTestStart(info, result.Result.backtest_id,tradeParam, "智能投顾CTA策略回测");
                }
            }
            if (result.ErrorNo == 0)
            {
                backtestId = result.Result.backtest_id;
                BackTesting = true;
                StartBackTestTimer();
                return result;
            }
            else
            {
                OnStockChooseEvent(type, -1, "回测失败!原因:" + result.ErrorInfo);
                OnMessageEvent("智能投顾回测启动失败!原因:" + result.ErrorInfo);
                return null;
            }
        }

        /// <summary>
        /// Both the result timer and the log timer are disposed. A new start creates them again.
        /// </summary>
        public void StopBacktest(int no, string info)
        {
            Stop();
            BackTesting = false;
            AIRobotResultMessage m = new AIRobotResultMessage();
            m.IsEnd = true;
            m.Details = new List<BackTestDetailInfo>(BackTestDetails);
            OnResultEvent(m);
            OnStockChooseEvent(BackType, no, info);
        }

        /// <summary>
        /// Nulling the fields makes the ?. calls in ResetBackTestTimer and ResetLogTimer do nothing
        /// after a stop.
        /// </summary>
        private void Stop()
        {
            backTestTimer?.Dispose();
            backTestTimer = null;
            logTimer?.Dispose();
            logTimer = null;
        }

        /// <summary>
        /// Reads the error log from offset "0". It returns true when the call fails or the log
        /// content is null, and false when a log exists.
        /// </summary>
        private bool GetBacktestErrorLog()
        {
            AIRobotApiResult<BackTestLogInfo> logResult = AIRobotStatic.Api.GetStrategyBacktestErrorLog(strategyType, backtestId, "0");  //错误日志信息
            if (logResult.ErrorNo == 0 && logResult.Result.log_content != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Unlike StopBacktest, this raises no final events and leaves BackTesting unchanged.
        /// </summary>
        public void Dispose()
        {
            backTestTimer?.Dispose();
            backTestTimer = null;
            logTimer?.Dispose();
            logTimer = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each successful call moves logOffset to the offset the service returns, so the next call
        /// reads only text that follows.
        /// </summary>
        public void QueryBackTestLog()
        {
            if (BackType == BackTestType.FactorBackTest || BackType == BackTestType.StrategyBackTest)
            {
                var normalLog = AIRobotStatic.Api.GetStrategyBacktestNormalLog(strategyType, backtestId, logOffset);
                if (normalLog.ErrorNo == 0)
                {
                    logOffset = normalLog.Result.offset;
                    OnNormalLogEvent(normalLog.Result.log_content);
                }
            }
        }

        /// <summary>
        /// The end request runs on a new thread so the caller does not wait for the service. Local
        /// polling stops at once with ErrorNo 2. It uses the backtestId argument, not the field. An
        /// unknown type returns false and stops nothing.
        /// </summary>
        public bool EndBacktest(string backtestId, BackTestType type)
        {
            if (type == BackTestType.FactorBackTest || type == BackTestType.FactorStockChoose)
            {
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    AIRobotStatic.Api.FactorBackTestEnd(backtestId);
                });
                thread.Start();
            }
            else if (type == BackTestType.StrategyBackTest || type == BackTestType.StrategyStockChoose)
            {
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    AIRobotStatic.Api.StrategyBackTestEnd(backtestId);
                });
                thread.Start();
            }
            else
            {
                return false;
            }
            StopBacktest(2, "回测被终止!");
            OnMessageEvent("智能投顾已终止回测!");
            return true;
        }
    }
}
