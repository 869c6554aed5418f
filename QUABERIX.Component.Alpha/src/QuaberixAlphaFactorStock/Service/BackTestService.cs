/*
 * Runs multi-factor stock-selection backtests against a remote service through WebResponseHelper
 * and turns its JSON replies into entities for callers. Start posts the parameters and builds a
 * BackTestResult that holds the batch key, the per-gear backtest IDs, a start time and a
 * CancellationTokenSource. It then starts a background loop that polls GetBacktestProgress until
 * the backtest completes, fails, is cancelled, or times out and a handler asks to stop. That
 * shared token links the loop and Stop, because cancelling it ends polling. Other methods fetch
 * detail rows (cached per backtest ID and thinned to weekly or monthly points), gear stock pools
 * and the factor tree, and most report failures through events and logs rather than by throwing.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.EventHandler;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler;

using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Session;
using Newtonsoft.Json;
#endregion
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    /// <summary>
    /// Most public methods wrap blocking HTTP calls in Task.Run so callers can await them. Events
    /// may therefore be raised on thread-pool threads, and handlers that touch UI must marshal back
    /// themselves.
    /// </summary>
    internal class BackTestService : IBackTestService, ILoginPlugin
    {
        #region Field
        /// <summary>
        /// 系统上下文
        /// </summary>
        private AlphaContext _context;
        #endregion

        #region Construction
        /// <summary>
        /// The context supplies the logger (_context.Log) and the quote service used to resolve
        /// stock names. It is assigned once here and read by every request method.
        /// </summary>
        public BackTestService(AlphaContext context)
        {
            _context = context;
        }
        #endregion

        #region Event
        /// <summary>
        /// 回测出现异常事件处理log
        /// </summary>
        public event BackTestErrorEvent BackTestErrorEventHandler;

        /// <summary>
        /// 回测完成事件处理
        /// </summary>
        public event BackTestCompleteEvent BackTestCompleteEventHandler;

        /// <summary>
        /// 回测进度事件处理
        /// </summary>
        public event BackTestProgressEvent BackTestProgressEventHandler;

        /// <summary>
        /// 回测取消事件
        /// </summary>
        public event BackTestCancleEvent BackTestCancleEventHandler;
        #endregion

        #region Method


        /// <summary>
        /// 获取回测任务启动成功后返回的回测ID 
        /// </summary>
        /// <param name="parames">回测参数</param>
        /// <returns>任务启动结果</returns>
        public async Task<BackTestResult> Start(BackTestParameter parames)
        {
            // A null result means the start request failed and the failure was already raised
            // through BackTestErrorEventHandler, so no polling is started for it.
            var result = await TaskStart(parames);

            if (result == null) return result;

            // Fire-and-forget: this call only queues the polling loop and returns at once. The
            // caller gets the result now, while progress, completion and errors arrive later
            // through events.
            TaskGetBacktestProgress(result);

            return result;
        }


        private async Task<BackTestResult> TaskStart(BackTestParameter parames)
        {
            // Every failure path inside this task returns null after raising the error event, with
            // the parameters as sender. Callers therefore never see an exception from a failed
            // start.
            return await Task.Run(() =>
            {
                try
                {
                    // Time is read again in the polling loop's finally block to log elapsed time.
                    // Token is the same object that the polling loop checks and that Stop cancels.
                    var result = new BackTestResult();
                    result.BackTestParameter = parames;
                    //开始时间
                    result.Time = DateTime.Now;
                    //用于取消的令牌
                    result.Token = new CancellationTokenSource();

                    _context.Log.LogDebug($"启动回测。。{parames.ModelID}");
                    // The start request is blocking. Its status is checked before the body, so a
                    // non-OK reply is reported with the HTTP error text and never parsed.
                    var response = WebResponseHelper.Start(parames);
                    if (response.Status != HttpStatusCode.OK)
                    {


                        var msg = HttpStatusCodeError.GetHttpErrorInfo(response.Status);
                        _context.Log.LogError(msg);
                        BackTestErrorEventHandler?.Invoke(parames, msg);
                        return null;
                    }
                    var json = response.Content;
                    if (string.IsNullOrEmpty(json))
                    {
                        _context.Log.LogError("启动失败   请求返回的Json为空！");
                        BackTestErrorEventHandler?.Invoke(parames, "请求返回的Json为空");
                        return null;
                    }
                    // A null from DeserializeObject, for example when the body is the JSON literal
                    // null, is treated as a parse failure below.
                    var jsonroot = JsonConvert.DeserializeObject<JsonBackTestResult>(json);

                    if (jsonroot == null)
                    {

                        _context.Log.LogError("解析Json失败:" + json);
                        BackTestErrorEventHandler?.Invoke(parames, "解析Json失败");
                        return null;
                    }

                    // This reply's error_no is compared as the string "0", unlike the numeric
                    // error_no checks on the other replies in this class.
                    if (jsonroot.error_no != "0")
                    {
                        _context.Log.LogError(json);

                        BackTestErrorEventHandler?.Invoke(parames, jsonroot.error_info);
                        return null;
                    }
                    // Without at least one backtest_info entry there are no backtest IDs for later
                    // detail queries, so an empty or missing list counts as a failed start.
                    if (jsonroot.data == null || jsonroot.data.backtest_info == null || !(jsonroot.data.backtest_info.Count > 0))
                    {
                        _context.Log.LogError(json);

                        BackTestErrorEventHandler?.Invoke(parames, "返回回测信息为空！");
                        return null;
                    }


                    // 挂靠成功  返回 backTestID  及batchId 
                    result.BackTestInfo = new List<BackTestInfo>(
                        jsonroot.data.backtest_info.Select(s => new BackTestInfo
                        {
                            // 这里不要用int类型存Key，有可能会出现非数字字符串作为Key
                            BackTestID = s.Value,
                            GearNo = (int.Parse(s.Key) + 1).ToString()
                        })).OrderBy(a => int.Parse(a.GearNo)).ToList();


                    // batch_id becomes Key, the handle later used for progress, stop and position
                    // queries. The gear list built above maps each backtest_info key, a zero-based
                    // index, to GearNo = key + 1 and orders it numerically. For example, keys
                    // "1","0" become gears "1","2" in that order. A non-numeric key makes
                    // int.Parse throw, which lands in the catch below.
                    result.Key = jsonroot.data.batch_id;

                    return result;
                }
                catch (Exception ex)
                {
                    // The error event is raised before logging, so handlers see the failure even
                    // if logging is slow.
                    BackTestErrorEventHandler?.Invoke(parames, ex.Message);
                    _context.Log.LogException(ex);
                    return null;
                }

            });
        }



        /// <summary>
        /// 获取回测进度
        /// </summary>
        /// <param name="backTest">回测任务</param>
        private void TaskGetBacktestProgress(BackTestResult backTest)
        {
            // Without a token the loop would have no way to be stopped, so nothing is polled.
            if (backTest == null || backTest.Token == null) return;

            Task.Run(() =>
            {
                try
                {
                    // result is replaced by each GetBacktestProgress call. Its Cancel flag drives
                    // the outer loop and is read again after the timeout notification. A progress
                    // handler can set it on the object it receives to request a stop.
                    BackTestProgress result = new BackTestProgress();
                    int currentMilliSeconds = 0;
                    // Each pass of the outer loop is one timeout window of repeated polls.
                    while (!result.Cancel)//控件为打开状态
                    {
                        if (backTest?.Token?.IsCancellationRequested == true) return;

                        // The counter restarts at zero so every window gets the full
                        // ProgressTimeOut budget.
                        currentMilliSeconds = 0;
                        result.IsTimeOut = false;

                        result.Cancel = false;

                        // The counter grows by ProgressInterval per poll and is compared with
                        // ProgressTimeOut in the same units, while the sleep treats
                        // ProgressInterval as seconds. Example: interval 2 and timeout 10 give
                        // polls at counter 0, 2, 4, 6, 8 and 10, six polls about 2 s apart. The
                        // counter then reaches 12, which exceeds 10, and the window times out.
                        while (currentMilliSeconds <= WebResponseHelper.ProgressTimeOut) //还在设置的超时时间里，未超时
                        {
                            // The token is checked before and after the blocking request. A Stop
                            // issued while the request is in flight then suppresses any further
                            // events for this backtest.
                            if (backTest?.Token?.IsCancellationRequested == true) return;

                            result = GetBacktestProgress(backTest.Key, 0);
                            if (backTest?.Token?.IsCancellationRequested == true) return;

                            // Any error, shown by a non-zero ErrorNo or any error text, ends
                            // polling. The token is cancelled so the backtest is marked finished
                            // for anyone holding it.
                            if (result == null || result.ErrorNo != 0 || !string.IsNullOrWhiteSpace(result.ErrorInfo))
                            {
                                BackTestErrorEventHandler?.Invoke(backTest?.BackTestParameter, result.ErrorInfo);
                                backTest?.Token?.Cancel();
                                return;
                            }
                            //获取进度   过
                            if (result.SpeedOfProgress >= 1)
                            {
                                // Completion is raised before the final progress event. Handlers
                                // of the complete event therefore run before the last progress
                                // notification with SpeedOfProgress at 1 or above.
                                BackTestCompleteEventHandler?.Invoke(backTest?.BackTestParameter, backTest);

                                //进度条满   通知进度完成
                                BackTestProgressEventHandler?.Invoke(backTest, result);

                                // Cancelling the token after completion marks this BackTestResult
                                // as finished. A later Stop on it only re-cancels and raises the
                                // cancel event.
                                backTest?.Token?.Cancel();

                                return;
                            }

                            ////进度小于1   通知进度回调结果
                            BackTestProgressEventHandler?.Invoke(backTest, result);

                            // The counter advances before the sleep, so the last poll of a window
                            // happens when the counter equals ProgressTimeOut.
                            currentMilliSeconds += WebResponseHelper.ProgressInterval;
                            Thread.Sleep(WebResponseHelper.ProgressInterval * 1000);
                        }
                        if (backTest?.Token?.IsCancellationRequested == true) return;

                        //时间超了   请求超时
                        if (currentMilliSeconds > WebResponseHelper.ProgressTimeOut)
                        {
                            // IsTimeOut tells progress handlers that the window elapsed without
                            // completion. If a handler sets Cancel, Stop runs. Otherwise Cancel
                            // stays false and a new window begins after the short pause.
                            result.IsTimeOut = true;
                            //进度超时
                            BackTestProgressEventHandler?.Invoke(backTest, result);

                            if (result.Cancel)
                            {
                                // .Result blocks this background thread until Stop's task
                                // finishes. If Stop returns false, Cancel is still true, so the
                                // outer while ends after the pause anyway.
                                bool stop = Stop(backTest).Result;
                                if (stop) return;
                            }
                        }


                        // This short pause separates one timeout window from the next.
                        Thread.Sleep(100);
                    }
                }
                finally
                {
                    // The finally block runs on every exit from the loop, including the early
                    // returns. It logs the milliseconds since Time was set in TaskStart, together
                    // with the serialized parameters, through AlphaStatic.Logger rather than
                    // _context.Log.
                    AlphaStatic.Logger.LogInfo(string.Format("多因子选股耗时：{0}, 参数列表：{1}", (DateTime.Now - backTest.Time).TotalMilliseconds, JsonConvert.SerializeObject(backTest.BackTestParameter)));
                }
            });
        }

        /// <summary>
        /// 获取回测明细
        /// </summary>
        /// <param name="backtestID">回测任务ID</param>
        /// <param name="position">查看档位</param>
        /// <param name="period">查看时间周期：1周 2月 0天</param>
        /// <param name="startTime">回测开始时间</param>
        /// <param name="endTime">回测结束时间</param>
        /// <param name="offset">时间偏移量</param>
        /// <returns></returns>
        public async Task<List<BackTestDetails>> GetBackTestResult(String backtestID, int position, int period, DateTime startTime, DateTime endTime, int offset)
        {
            // The method tries the cache first. Otherwise it requests the detail rows and the risk
            // figures, merges them into one row per day, caches the daily list and returns it
            // thinned to the requested period.
            return await Task.Run(() =>
           {
               string json = string.Empty;
               try
               {
                   #region 尝试从缓存加载

                   // The cache keyed by backtestID holds the full daily list. Any period can
                   // therefore be derived from it without another request.
                   var cacheDatas = FactorStockCacheService.Cache.GetDatas(backtestID);
                   if (cacheDatas != null)
                   {
                       return PackageBackTestResultByPeriod(cacheDatas.ToList(), period);
                   }

                   #endregion

                   // The last argument is the whole number of days between the dates, with the
                   // fraction dropped. For example, midnight Jan 1 to midnight Jan 31 gives 30.
                   var response = WebResponseHelper.GetBacktestDetails(backtestID, startTime, endTime,
                       offset, (int)(endTime - startTime).TotalDays);

                   if (response.Status != HttpStatusCode.OK)
                   {
                       var msg = HttpStatusCodeError.GetHttpErrorInfo(response.Status);
                       _context.Log.LogError(msg);
                       BackTestErrorEventHandler?.Invoke(this, msg);

                       return null;
                   }
                   // 赋值给json 防止报错string.empty
                   json = response.Content;
                   // json is kept in the outer variable so the catch block below can log the raw
                   // reply if parsing or mapping throws.
                   if (string.IsNullOrEmpty(json))
                   {
                       _context.Log.LogError("获取Q" + (position) + "回测明细响应Json为空，回测ID：" + backtestID);
                       BackTestErrorEventHandler?.Invoke(backtestID, "获取回测详情信息为空");
                       return null;
                   }

                   var jsonroot = JsonConvert.DeserializeObject<JsonBacktestRoot>(json);
                   // A non-zero error_no raises the service's error text with the backtest ID as
                   // sender and returns null.
                   if (jsonroot.error_no != 0)
                   {
                       var error = jsonroot.error_info;
                       BackTestErrorEventHandler?.Invoke(backtestID, error);
                       _context.Log.LogError("获取Q" + (position) + "   返回Json" + json);
                       return null;
                   }
                   var lstResult = new List<BackTestDetails>();
                   var jsonBacktestDetailses = jsonroot.data;
                   // An empty detail list returns null after logging only. Unlike the other
                   // failures here, it raises no error event.
                   if (jsonBacktestDetailses == null || !(jsonBacktestDetailses.Count > 0))
                   {
                       _context.Log.LogError("获取Q" + (position) + "回测明细信息为空，具体Json:" + json);
                       return null;
                   }
                   //解析回测详情  传递过来的风险数据
                   var backtestRiskInfo = new JsonRiskResult();
                   #region 获取风险
                   // A failure inside this block is reported and aborts the request, so no rows are
                   // built or cached.
                   try
                   {
                       // Risk figures are requested for the same backtest and date range as the
                       // details. The same day count is passed as the last argument.
                       var response1 = WebResponseHelper.GetBacktestRisk(backtestID, startTime, endTime,
                           offset, (int)(endTime - startTime).TotalDays);
                       if (response1.Status != HttpStatusCode.OK)
                       {
                           var msg = HttpStatusCodeError.GetHttpErrorInfo(response1.Status);
                           _context.Log.LogError(msg);
                           BackTestErrorEventHandler?.Invoke(this, msg);
                           return null;
                       }
                       var json1 = response1.Content;
                       if (string.IsNullOrEmpty(json1))
                       {
                           var error = "获取风险信息数据为空！";
                           _context.Log.LogError(" 获取Q" + (position) + "风险信息数据为空，回测ID：" + backtestID);
                           BackTestErrorEventHandler?.Invoke(backtestID, error);
                           return null;
                       }
                       var jsonroot1 = JsonConvert.DeserializeObject<JsonBacktestRiskRoot>(json1);
                       // A null reply is not treated as an error here. It simply leaves the
                       // default JsonRiskResult in place, so every risk field keeps its default
                       // value.
                       if (jsonroot1 != null && jsonroot1.error_no != 0)
                       {
                           var error = jsonroot1.error_info;
                           BackTestErrorEventHandler?.Invoke(backtestID, error);
                           _context.Log.LogError(json1);
                           return null;
                       }
                       // Only the last entry's risk_result is used. When data is empty or that
                       // entry has no risk_result, the defaults from the new JsonRiskResult
                       // remain.
                       if (jsonroot1 != null && (jsonroot1.data != null && jsonroot1.data.Count > 0 && jsonroot1.data[jsonroot1.data.Count - 1].risk_result != null))
                           backtestRiskInfo = jsonroot1.data[jsonroot1.data.Count - 1].risk_result;
                   }
                   catch (Exception ex)
                   {
                       var error = ex.Message;
                       BackTestErrorEventHandler?.Invoke(backtestID, error);
                       _context.Log.LogException(ex);
                       return null;
                   }



                   #endregion

                   // Each daily row combines its own summary with the same single set of risk
                   // figures. Return fields are scaled to percent, so a total_returns of 0.0523
                   // becomes 5.23. AlgorithmPeriodReturn and Returns both come from total_returns,
                   // and max_drawdown is scaled by 100 as well.
                   lstResult.AddRange(jsonBacktestDetailses.Select(detail => new BackTestDetails
                   {
                       DateTime = detail.datetime,
                       AlgorithmPeriodReturn = detail.summary.total_returns * 100,
                       AlgoVolatility = backtestRiskInfo.algorithm_volatility,
                       Alpha = backtestRiskInfo.alpha,
                       BenchmarkPeriodReturn = detail.summary.benchmark_total_returns * 100,
                       BenchmarkVolatility = backtestRiskInfo.benchmark_volatility,
                       Beta = backtestRiskInfo.beta,
                       EndingCash = detail.summary.cash,
                       Maxdrawdown = backtestRiskInfo.max_drawdown * 100,//T+1
                       NetLeverage = detail.summary.unit_net_value,
                       Pnl = detail.summary.daily_pnl,
                       Returns = detail.summary.total_returns * 100,
                       Sharpe = backtestRiskInfo.sharp,
                       Sortino = backtestRiskInfo.sortino,
                       Information = backtestRiskInfo.info_ratio,
                   }));

                   // The daily list, not the thinned one, goes into the cache, so a later call
                   // with another period reuses it. For period 0 the returned list and the cached
                   // list are the same instance.
                   var lst = PackageBackTestResultByPeriod(lstResult, period);
                   // 改为先取周期结果，再进行缓存处理
                   FactorStockCacheService.Cache.SetDatas(backtestID, lstResult);
                   return lst;
               }
               catch (Exception ex)
               {
                   // Any exception, including a null reply that makes the jsonroot checks throw,
                   // is reported with the backtest ID as sender and returns null.
                   BackTestErrorEventHandler?.Invoke(backtestID, ex.Message);
                   _context.Log.LogException(ex);

                   if (!string.IsNullOrEmpty(json))
                       _context.Log.LogError("获取Q" + (position) + "回测详情返回Json:" + json);
                   return null;
               }
           });
        }

        #region 根据选中時間類型對數據進行處理

        /// <summary>
        ///获得当前日期当前周是一年中第几周  
        /// </summary>
        /// <param name="dt">指定日期</param>
        /// <returns></returns>
        static int GetWeekOfYear(DateTime dt)
        {
            // With the FirstDay rule and Monday as first day, week 1 is the week that holds Jan 1,
            // and each later week starts on a Monday. Example: if Jan 1 is a Wednesday, Jan 1–5
            // form week 1 and Monday Jan 6 starts week 2. Dec 31 and Jan 1 in one calendar week
            // get different numbers, so they count as different weeks.
            GregorianCalendar gc = new GregorianCalendar();
            int weekOfYear = gc.GetWeekOfYear(dt, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Monday);

            return weekOfYear;
        }

        /// <summary>
        /// 按照天 月 進行週期匯總，週一初始化第一個數據，週五和結束時，取最後一個數據
        /// </summary>
        /// <param name="source">回測明細</param>
        /// <param name="period">週期類型(0:日 1:周 2:月)</param>
        /// <returns></returns>
        private List<BackTestDetails> PackageBackTestResultByPeriod(List<BackTestDetails> source, int period)
        {
            // A null source gives an empty list rather than null.
            var lstResult = new List<BackTestDetails>();
            if (source == null) return lstResult;

            switch (period)
            {
                case 0://日
                    {
                        // Daily and unknown periods return the input list itself, unsorted and not
                        // copied.
                        return source;
                    }
                case 1://周
                    // For weekly thinning, a sorted copy keeps the first row, the last row of
                    // every week (a row whose next row has a different week number) and the final
                    // row. Example: Mon 6, Tue 7, Fri 10, Mon 13, Wed 15 keeps Mon 6, Fri 10 and
                    // Wed 15.
                    source = source.OrderBy(c => c.DateTime).ToList();
                    for (int i = 0; i < source.Count; i++)
                    {
                        // The first row is always kept so the series starts at its true beginning.
                        // A single-row list is added once, because both conditions share one
                        // branch.
                        if (i == source.Count - 1 || i == 0)//數據為最後，則直接添加到最終結果
                        {
                            lstResult.Add(source[i]);
                        }
                        else
                        {
                            if (GetWeekOfYear(source[i].DateTime) == GetWeekOfYear(source[i + 1].DateTime))
                            {
                                continue;
                            }
                            else
                            {
                                lstResult.Add(source[i]);
                            }
                        }
                    }
                    return lstResult;
                case 2://月
                    // Monthly thinning works like the weekly case but compares calendar months.
                    // Example: Jan 30, Jan 31, Feb 3, Feb 28 keeps Jan 30 (first), Jan 31 (next is
                    // February) and Feb 28 (last).
                    source = source.OrderBy(c => c.DateTime).ToList();
                    for (int i = 0; i < source.Count; i++)
                    {
                        if (i == source.Count - 1 || i == 0)//數據為最後，則直接添加到最終結果
                        {
                            lstResult.Add(source[i]);
                        }
                        else
                        {
                            // Only Month is compared, not Year, to decide whether the next row
                            // belongs to the same period.
                            if (source[i].DateTime.Month == source[i + 1].DateTime.Month)
                            {
                                continue;
                            }
                            else
                            {
                                lstResult.Add(source[i]);
                            }
                        }
                    }
                    return lstResult;
                default: //没有选择变化
                    return source;
            }
        }
        #endregion

        /// <summary>
        /// 用于停止当前获取回测进度的进程
        /// </summary>
        public async Task<bool> Stop(BackTestResult backTestResult)
        {
            // The setting is read from disk on every call. Only the exact text "1" uses the server
            // stop API. A missing file or node yields "" and takes the local-only branch.
            if (GetNodeValue(System.AppDomain.CurrentDomain.BaseDirectory + "Config\\SystemSettings.xml", "AlphaService/IsEnableBacktestStopApi") == "1")
            {
                return await Task.Run(() =>
                {
                    // Without a batch key there is nothing to stop on the server, so the method
                    // returns false without raising any event.
                    if (backTestResult == null) return false;
                    if (string.IsNullOrEmpty(backTestResult.Key) == true) return false;

                    var response = WebResponseHelper.Stop(backTestResult.Key);
                    if (response.Status != HttpStatusCode.OK)
                    {
                        var msg = HttpStatusCodeError.GetHttpErrorInfo(response.Status);
                        _context.Log.LogError(msg);
                        // A non-OK status goes to the general error event with this service as
                        // sender. Failures in the reply body below use
                        // BackTestStopFailedEventHandler instead.
                        BackTestErrorEventHandler?.Invoke(this, msg);
                        return false;
                    }

                    var json = response.Content;
                    if (string.IsNullOrEmpty(json))
                    {
                        // An empty body counts as a failed stop. The token stays uncancelled, so
                        // polling continues.
                        BackTestStopFailedEventHandler?.Invoke(this, "停止回测失败！");
                        _context.Log.LogError("停止回测失败，batchID：" + backTestResult.Key);
                        return false;
                    }

                    JsonBackTestStop result = JsonConvert.DeserializeObject<JsonBackTestStop>(json);

                    if (result == null)
                    {
                        BackTestStopFailedEventHandler?.Invoke(this, "停止回测Json返回异常！");

                        _context.Log.LogError("停止回测失败,返回Json:" + json);
                        return false;
                    }

                    // Only error_no 0 counts as success. Any other value leaves polling running
                    // and reports the service's error_info.
                    if (result.error_no != 0)
                    {
                        // 停止回测失败后的提示   
                        BackTestStopFailedEventHandler?.Invoke(this, result.error_info);
                        _context.Log.LogError("停止回测失败,返回Json:" + json);
                        return false;
                    }
                    //停止回测成功，则结束获取回测进度的while循环
                    backTestResult.Token?.Cancel();

                    // The token was cancelled just before this line, so the polling loop exits at
                    // its next check. The cancel event carries the BackTestResult as sender.
                    BackTestCancleEventHandler?.Invoke(backTestResult, new EventArgs());

                    return true;
                });
            }
            else
            {
                // Without the server API, stopping is purely local. It always reports true after
                // cancelling the token and raising the cancel event.
                return await Task.Run(() =>
                {
                    //停止回测成功，则结束获取回测进度的while循环
                    backTestResult.Token?.Cancel();

                    BackTestCancleEventHandler?.Invoke(backTestResult, new EventArgs());

                    return true;
                });
            }

        }
        /// <summary>
        /// 停止回测失败事件
        /// </summary>
        public event EventHandler<string> BackTestStopFailedEventHandler;

        /// <summary>
        /// 是否正在回测
        /// </summary>
        public bool IsRunning { get { return _isRunning; } }

        private bool _isRunning = false;

        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public static string GetNodeValue(String filePath, String nodeName)
        {
            // Any load, parse or XPath error returns "", as does a missing node. Callers cannot
            // tell an absent setting from an empty one.
            try
            {
                XmlDocument xml = new XmlDocument();
                // A null XmlResolver stops the document from resolving external resources such as
                // DTDs or external entities while loading.
                xml.XmlResolver = null;
                xml.Load(filePath);
                // The "//" prefix searches the whole document. For example,
                // "AlphaService/IsEnableBacktestStopApi" matches that element under any
                // AlphaService element, and only the first match is used.
                XmlNode node = xml.SelectSingleNode("//" + nodeName);
                if (node != null)
                {
                    return node.InnerText;
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 按照枚举值  获取档位信息
        /// </summary>
        /// <param name="result"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public async Task<IList<StockPoolComponent>> GetStockPoolComponentByPosition(BackTestResult result, int position)
        {
            // The method never returns null. Every failure gives an empty list or, after an
            // exception, whatever rows were built before it.
            return await Task.Run(() =>
            {
                List<StockPoolComponent> lsResult = new List<StockPoolComponent>();
                if (result == null) return new List<StockPoolComponent>();

                // Stock pools are looked up by the batch key, not by a per-gear backtest ID. The
                // gear is chosen by position inside the reply.
                var response = WebResponseHelper.GetPositionInfo(result.Key);
                if (response.Status != HttpStatusCode.OK)
                {
                    var msg = HttpStatusCodeError.GetHttpErrorInfo(response.Status);
                    _context.Log.LogError(msg);
                    BackTestErrorEventHandler?.Invoke(this, msg);
                    return new List<StockPoolComponent>();
                }
                var json = response.Content;
                try
                {
                    if (string.IsNullOrEmpty(json))
                    {
                        BackTestErrorEventHandler?.Invoke(result, "分组信息为空！");
                        _context.Log.LogError(json);
                        return new List<StockPoolComponent>();
                    }
                    JsonPositionInfoRoot lsPositionInfo = JsonConvert.DeserializeObject<JsonPositionInfoRoot>(json);

                    // When model_calc_type is 1, position is forced to 0 before any check. Later
                    // log messages therefore show gear 0.
                    if (result.BackTestParameter.AdvancedParams.model_calc_type == 1)
                        position = 0;//综合通用排序 只有0
                    if (lsPositionInfo == null)
                    {
                        BackTestErrorEventHandler?.Invoke(result, "返回分组信息格式不正确！");
                        _context.Log.LogError("返回分组信息返回Json:" + json);
                        return new List<StockPoolComponent>();
                    }
                    // A non-zero error_no raises the error text but falls through to return the
                    // still-empty list.
                    if (lsPositionInfo.error_no != 0)
                    {
                        BackTestErrorEventHandler?.Invoke(result, lsPositionInfo.error_info);
                        _context.Log.LogError("返回分组信息返回Json:" + json);
                    }
                    else
                    {
                        if (lsPositionInfo.data == null || !(lsPositionInfo.data.Count > 0))
                        {
                            BackTestErrorEventHandler?.Invoke(result, "分组信息失败！");
                            _context.Log.LogError("获取Q" + (position) + "分组信息，返回Json:" + json);
                            return new List<StockPoolComponent>();
                        }
                        // Only the last data entry is read. Its score_info maps a position to that
                        // gear's stock codes.
                        if (lsPositionInfo.data[lsPositionInfo.data.Count - 1].score_info.Count == 0)
                        {
                            BackTestErrorEventHandler?.Invoke(result, "请求分组信息为空！");
                            _context.Log.LogError("获取Q" + (position) + "分组信息，返回Json:" + json);
                            return new List<StockPoolComponent>();
                        }
                        // A position missing from score_info returns an empty list without raising
                        // any event.
                        if (lsPositionInfo.data[lsPositionInfo.data.Count - 1].score_info.ContainsKey(position))
                        {
                            // Codes containing a dot are split. The part before the first dot
                            // becomes ProCode, and the part after the last dot is passed as the
                            // second argument to the quote lookup. A code without a dot is passed
                            // whole in both places. Name is null if the lookup returns nothing.
                            var lsCodes = lsPositionInfo.data[lsPositionInfo.data.Count - 1].score_info[position];

                            int index = 0;
                            lsCodes.ForEach(c =>
                            {
                                lsResult.Add(new StockPoolComponent
                                {
                                    ProCode = c.Contains(".") ? c.Split('.').FirstOrDefault() : c,
                                    Name = _context.QuoteService.GetProInfoByProCode((c.Contains(".") ? c.Split('.').FirstOrDefault() : c), (c.Contains(".") ? c.Split('.').LastOrDefault() : c))?.Name,
                                    Weight = CommonEx.DoubleToDouble(lsPositionInfo.data[lsPositionInfo.data.Count - 1].weight_info[position][index]),
                                });
                                index++;
                            });
                        }
                    }


                }
                catch (Exception ex)
                {
                    // An exception such as a missing weight entry is reported, and the rows added
                    // so far are still returned.
                    BackTestErrorEventHandler?.Invoke(result, ex.Message);
                    _context.Log.LogException(ex);
                    _context.Log.LogError("获取Q" + (position) + "分组信息，返回Json:" + json);
                }

                return lsResult;
            });
        }

        /// <summary>
        /// 查询回测进度
        /// </summary>
        /// <param name="batchId">回测批次ID</param>
        /// <param name="offset">时间偏移量</param>
        /// <returns></returns>
        public BackTestProgress GetBacktestProgress(string batchId, int offset)
        {
            // This synchronous call is made by the polling loop on each interval. Every failure
            // returns ErrorNo -1 with SpeedOfProgress -1, and the loop treats that as a fatal
            // error.
            string json = string.Empty;
            try
            {
                string errMsg = string.Empty;
                if (string.IsNullOrEmpty(batchId))
                {
                    errMsg = "回测编号为空!";
                    _context.Log.LogError(errMsg);
                    // An empty batch ID is rejected before any request, with no error event, only
                    // the returned error object.
                    return new BackTestProgress { ErrorInfo = errMsg, ErrorNo = -1, SpeedOfProgress = -1 };
                }
                var response = WebResponseHelper.GetBacktestProgress(batchId, offset);
                if (response.Status != HttpStatusCode.OK)
                {
                    errMsg = HttpStatusCodeError.GetHttpErrorInfo(response.Status);
                    _context.Log.LogError(errMsg);
                    BackTestErrorEventHandler?.Invoke(this, errMsg);
                    return new BackTestProgress { ErrorInfo = errMsg, ErrorNo = -1, SpeedOfProgress = -1 };
                }

                json = response.Content;
                if (string.IsNullOrEmpty(json))
                {
                    errMsg = "获取进度失败!";
                    _context.Log.LogError("获取进度Json为空  batchID:" + batchId);
                    return new BackTestProgress { ErrorInfo = errMsg, ErrorNo = -1, SpeedOfProgress = -1 };
                }

                JsonBackTestProgressRoot jsonroot = JsonConvert.DeserializeObject<JsonBackTestProgressRoot>(json);

                if (jsonroot == null)
                {
                    errMsg = "解析json异常!" + json;
                    _context.Log.LogError(errMsg);
                    return new BackTestProgress { ErrorInfo = errMsg, ErrorNo = -1, SpeedOfProgress = -1 };
                }

                // error_no 100 is accepted in the same way as 0 and proceeds to read the progress
                // data.
                if (jsonroot.error_no != 0 && jsonroot.error_no != 100)
                {
                    // An empty error_info is replaced with a generic message so the error event
                    // has text to show.
                    errMsg = jsonroot.error_info == string.Empty ? "获取进度失败！" : jsonroot.error_info;
                    _context.Log.LogError(json);
                    return new BackTestProgress { ErrorInfo = errMsg, ErrorNo = -1, SpeedOfProgress = -1 };
                }
                if (jsonroot.data == null || !(jsonroot.data.Count > 0))
                {
                    _context.Log.LogError("进度信息为空，返回Json：" + json + "   batchID为： " + batchId);
                    // An empty progress list is not an error. It reports progress 0, so the loop
                    // keeps polling.
                    return new BackTestProgress { ErrorNo = 0, SpeedOfProgress = 0 };
                }
                // Progress is the mean over all gears. For example, 1.0, 0.5 and 0.0 give 0.5. If
                // no value exceeds 1, the loop's check of 1 or above is met only once every gear
                // reports 1.
                return new BackTestProgress { SpeedOfProgress = jsonroot.data.Average(a => a.backtest_progress) };
            }
            catch (Exception ex)
            {
                _context.Log.LogException(ex);

                if (!string.IsNullOrEmpty(json))
                    _context.Log.LogError("获取进度返回Json：" + json);
                // Exceptions are turned into the same error shape, with the exception message as
                // ErrorInfo.
                return new BackTestProgress { ErrorInfo = ex.Message, ErrorNo = -1, SpeedOfProgress = -1 };
            }
        }

        /// <summary>
        /// 登录接口
        /// </summary>
        /// <param name="user">用户名</param>
        /// <param name="pwd">密码</param>
        /// <param name="companyId">公司ID</param>
        /// <returns></returns>
        public LoginInfo Login(string user, string pwd, string companyId)
        {
            // This method delegates to WebResponseHelper.Login. It adds no logging or error
            // handling of its own.
            return WebResponseHelper.Login(user, pwd, companyId);

        }

        /// <summary>
        /// 将Http响应内容   转换为对应的数据实体
        /// </summary>
        /// <typeparam name="T">数据对象类型</typeparam>
        /// <param name="response">web响应对象</param>
        /// <returns>Result<T></returns>
        private Result<T> JsonConverterData<T>(Response response, string destopInfo) where T : class, new()
        {
            // The method never returns null. An empty body, an unparsable body or an exception
            // each produce a Result with ErrorNo "-1". destopInfo is used as the log prefix and,
            // when parsing yields null, as the error text.
            Result<T> result = new Result<T>();
            try
            {

                if (response.Status == HttpStatusCode.OK)
                {
                    if (string.IsNullOrEmpty(response.Content))
                    {
                        _context.Log.LogError(string.Format("{0} :HttpContent:{1}", destopInfo, "接口返回的信息为空!"));
                        result = new Result<T>();
                        result.ErrorNo = "-1";
                        result.ErrorInfo = "接口返回的信息为空!";
                        return result;
                    }
                    result = JsonConvert.DeserializeObject<Result<T>>(response.Content);
                    if (result == null)
                    {
                        _context.Log.LogError(string.Format("{0} :HttpContent:{1}", destopInfo, response.Content));
                        result = new Result<T>();
                        result.ErrorNo = "-1";
                        result.ErrorInfo = destopInfo;
                    }
                    else
                    {
                        // A reply that reports an error is only logged here. It is still returned
                        // as parsed, so callers must check HasError themselves.
                        if (result.HasError)
                        {
                            _context.Log.LogError(string.Format("{0}:HasError:{1}", destopInfo, result.ErrorInfo));
                        }
                        if (result.Data == null)
                        {
                            _context.Log.LogError(string.Format("{0}:HasError:{1}", destopInfo, "返回信息中，Data为空！"));
                            // A missing Data is replaced by a new T so callers can read it without
                            // a null check. This is why T needs a parameterless constructor.
                            result.Data = new T();
                        }
                    }
                }
                else
                {
                    // For a non-OK status only ErrorInfo is set. ErrorNo keeps whatever value a
                    // new Result<T> starts with.
                    _context.Log.LogError("HttpStatusCode" + string.Format("{0}:{1}", response.Status.ToString(), destopInfo));
                    result.ErrorInfo = HttpStatusCodeError.GetHttpErrorInfo(response.Status);
                }
            }
            catch (Exception ex)
            {
                _context.Log.LogError(string.Format("{0},HttpContent:{1}", destopInfo, response.Content));
                _context.Log.LogException(ex);
                result = new Result<T>();
                result.ErrorNo = "-1";
                result.ErrorInfo = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// 获取全部因子集-树形结构
        /// </summary>
        /// <returns>全部因子集</returns>
        public async Task<Result<FolderFactorList>> GetFactorListTree()
        {
            // On error only ErrorInfo and ErrorNo are copied and Data is left unset. On success
            // every collection is made non-null so consumers can enumerate it directly.
            return await Task.Run(() =>
                {
                    Result<FolderFactorList> result = new Result<FolderFactorList>();
                    var response = WebResponseHelper.GetFactorList();
                    var jsonResult = this.JsonConverterData<FolderFactorList>(response, "获取因子列表失败！");
                    if (jsonResult.HasError)
                    {
                        result.ErrorInfo = jsonResult.ErrorInfo;
                        result.ErrorNo = jsonResult.ErrorNo;
                    }
                    else
                    {
                        if (jsonResult.Data == null) jsonResult.Data = new FolderFactorList();
                        if (jsonResult.Data.FactorList == null) jsonResult.Data.FactorList = new List<ApiGeneData>();
                        if (jsonResult.Data.Folder == null) jsonResult.Data.Folder = new List<FactorFolder>();

                        // Distinct keeps the first folder in each group of folders that match on
                        // CategoryID, CategoryName and CompanyID, and drops the repeats.
                        jsonResult.Data.Folder = jsonResult.Data.Folder.Distinct(new Compare())?.ToList();
                        if (jsonResult.Data.Folder == null) jsonResult.Data.Folder = new List<FactorFolder>();

                        result.Data = jsonResult.Data;
                    }
                    return result;
                });
        }

        /// <summary>
        /// 用于文件夹去重的比较器
        /// </summary>
        internal class Compare : IEqualityComparer<FactorFolder>
        {
            public bool Equals(FactorFolder x, FactorFolder y)
            {
                // Two folders are equal only when all three fields match. Folders with the same ID
                // but different names or companies stay separate.
                return x.CategoryID == y.CategoryID && x.CategoryName == y.CategoryName && x.CompanyID == y.CompanyID;
            }

            public int GetHashCode(FactorFolder obj)
            {
                // Hashing on CategoryID alone fits Equals, because equal folders always share a
                // CategoryID. Folders that differ only in name or company fall into the same hash
                // bucket but stay distinct.
                return obj.CategoryID.GetHashCode();
            }
        }
        #endregion
    }
}
