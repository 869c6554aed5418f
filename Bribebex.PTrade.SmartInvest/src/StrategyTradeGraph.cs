/*
 * Shows a live return chart and four summary figures for one strategy trade run by polling two
 * query APIs. When the template supplies the embedded browser and it loads a local HTML page, a
 * one-shot Timer starts. Each tick fetches statistics and result batches from the stored offsets,
 * then hands them to the UI thread. There the figure strings are updated, result series appended,
 * the whole series pushed to the page as JSON, and the timer rescheduled. InitStrategyTradeGraph
 * must set the trade id before the first tick, and Dispose ends polling by nulling the timer.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using TORREBEX.WPF.WebBrowser;
    using QUABERIX.Core;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// 回测回放视图图形
    /// AIRobotStatistics
    /// </summary>
    public class StrategyTradeGraph : ComponentBase, IDisposable
    {
        /// <summary>
        /// Backing property for ResultCollection, registered without default metadata, so it reads
        /// null until OnApplyTemplate assigns a collection.
        /// </summary>
        public static readonly DependencyProperty ResultCollectionProperty;

        /// <summary>
        /// 浏览器
        /// </summary>
        private ZaldeTroBrowser webBrowser;
        /// <summary>
        /// 定时器
        /// </summary>
        private Timer task;
        /// <summary>
        /// 交易Id
        /// </summary>
        private string tradeId;
        /// <summary>
        /// 收益率
        /// </summary>
        private string overall_return;
        /// <summary>
        /// 年化收益率
        /// </summary>
        private string year_return;
        /// <summary>
        /// 夏普比
        /// </summary>
        private string sharpe;
        /// <summary>
        /// 最大回撤
        /// </summary>
        private string max_drawdown;
        /// <summary>
        /// 交易结果
        /// </summary>
        private StrategyTradeResultInfo tradeResult;
        /// <summary>
        /// 统计数据起始值
        /// </summary>
        private int tradeStatistsOffset;
        /// <summary>
        /// 交易结果起始值
        /// </summary>
        private int tradeResultOffset;
        /// <summary>
        /// 定时器时间
        /// </summary>
        private int timerLoopTime;


        [MethodImpl(MethodImplOptions.NoInlining)]
        static StrategyTradeGraph()
        {
            ResultCollectionProperty = DependencyProperty.Register(nameof(ResultCollection), typeof(ObservableCollection<ResultModel>), typeof(StrategyTradeGraph));
            // The style key override makes the control use the default template keyed by this
            // type; without a part named webBrowser in it, no browser events are hooked and
            // polling never starts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyTradeGraph), new FrameworkPropertyMetadata(typeof(StrategyTradeGraph)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategyTradeGraph()
        {
            // The summary rows show "0" until real figures arrive.
            overall_return = "0";
            year_return = "0";
            sharpe = "0";
            max_drawdown = "0";
            // Later overwritten with 100 ms or 30 s, depending on whether the last result batch
            // had entries.
            timerLoopTime = 1000;
        }

        /// <summary>
        /// 定时器启动器
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoopTimer()
        {
            // Before the page has loaded, and after Dispose, task is null and this does nothing,
            // which is how polling stops.
            if (task != null)
            {
                // Period -1 means one-shot: the next tick is armed only after the previous one has
                // been processed, so ticks cannot overlap.
                task?.Change(timerLoopTime, -1);
            }
        }

        /// <summary>
        /// 交易结果
        /// </summary>
        [Browsable(true), Description("交易结果")]
        public ObservableCollection<ResultModel> ResultCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ObservableCollection<ResultModel>)GetValue(ResultCollectionProperty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(ResultCollectionProperty, value); }
        }


        /// <summary>
        /// Timer-thread entry point; the state argument is unused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoopTimerCallback(object a) { LoopTimerTask(); }

        /// <summary>
        /// 释放定时器
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            task?.Dispose();
            task = null;
            // With webBrowser null, a tick already in flight skips the JavaScript push.
            webBrowser?.Dispose();
            webBrowser = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A fresh collection on every template application; InitializeData fills it at once,
            // so it must follow this assignment.
            this.ResultCollection = new ObservableCollection<ResultModel>();
            InitializeData();
            webBrowser = GetTemplateChild("webBrowser") as ZaldeTroBrowser;
            if (webBrowser != null)
            {
                webBrowser.AfterBrowserCreated += WebBrowser_AfterBrowserCreated;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WebBrowser_AfterBrowserCreated(object sender, EventArgs e)
        {
            if (webBrowser != null && webBrowser.Browser != null)
            {
                // The page is loaded from the Graph folder beside the executable, and its script
                // must define callJavascript, which each tick invokes.
                webBrowser.StartUrl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Graph/MultilineGraph.html");
                webBrowser.Browser.FrameLoadEnd += Browser_FrameLoadEnd;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Browser_FrameLoadEnd(object sender, CefLoadEndEventArgs e)
        {
            // Every frame load replaces the old timer, so a page reload restarts polling after one
            // second instead of running two loops.
            task?.Dispose();
            // 定时刷新表格数据
            task = new Timer(LoopTimerCallback, null, 1000, Timeout.Infinite);
        }

        /// <summary>
        /// 初始化策略交易
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitStrategyTradeGraph(string tradeId)
        {
            // Only the id changes; offsets, the accumulated tradeResult and the summary strings
            // are kept, so later polls continue from the existing offsets.
            this.tradeId = tradeId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoopTimerTask()
        {
            try
            {
                // Both queries run synchronously on the timer thread; each passes the number of
                // entries already consumed for its stream.
                AIRobotApiResult<StrategyTradeStat> ret1 = AIRobotStatic.Api.QueryStrategyTradeStat(this.tradeId, tradeStatistsOffset);
                AIRobotApiResult<StrategyTradeResult> ret2 = AIRobotStatic.Api.QueryStrategyTradeResult(this.tradeId, tradeResultOffset);

                // Field updates, collection edits and browser calls all run on the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A failed or empty statistics batch leaves sharpe, max_drawdown and the
                    // statistics offset unchanged.
                    if (ret1.ErrorNo == 0 && ret1.Result.count != 0)
                    {
                        // 夏普比
                        decimal? data = ret1.Result.stat.sharpe.value.LastOrDefault();
                        if (data == null)
                        {
                            sharpe = "0";
                        }
                        else
                        {
                            // N4 gives four decimals with group separators, e.g. 1.23456 becomes
                            // "1.2346" in an en-US culture.
                            sharpe = ((decimal)data).ToString("N4");
                        }
                        // 回撤
                        data = ret1.Result.stat.max_drawdown.value.LastOrDefault();
                        if (data == null)
                        {
                            max_drawdown = "0";
                        }
                        else
                        {
                            max_drawdown = ((decimal)data).ToString("N4");
                        }
                        // Offset 40 plus a batch of 5 makes the next query start from 45.
                        this.tradeStatistsOffset += ret1.Result.count;
                    }

                    if (ret2.ErrorNo == 0)
                    {
                        if (ret2.Result.count != 0)
                        {
                            // New data shortens the next wait to 100 ms and an empty batch
                            // stretches it to 30 s, so catching up is fast and idle polling slow.
                            timerLoopTime = 100;
                        }
                        else
                        {
                            timerLoopTime = 30 * 1000;
                            // An empty result still refreshes the rows and schedules the next poll
                            // before returning.
                            this.InitializeData();
                            this.LoopTimer();
                            return;
                        }
                        if (tradeResult == null)
                        {
                            // The first batch becomes the base object; later batches append only
                            // their benchmark times and values, overall returns and yearly returns
                            // to its lists.
                            tradeResult = ret2.Result.result;
                        }
                        else
                        {
                            tradeResult.benchmark.time.AddRange(ret2.Result.result.benchmark.time);
                            tradeResult.benchmark.value.AddRange(ret2.Result.result.benchmark.value);
                            tradeResult.overallReturn.value.AddRange(ret2.Result.result.overallReturn.value);
                            tradeResult.year_algorithm_period_return.value.AddRange(ret2.Result.result.year_algorithm_period_return.value);
                        }
                        // 收益率，取最后一个值
                        overall_return = tradeResult.overallReturn.value.LastOrDefault().ToString("N4");
                        // 年度收益率，取最后一个值
                        year_return = tradeResult.year_algorithm_period_return.value.LastOrDefault().ToString("N4");

                        this.tradeResultOffset += ret2.Result.count;
                        List<string> time = new List<string>();
                        // Each benchmark time is read as milliseconds after the epoch in local
                        // time, e.g. 86,400,000 lands one calendar day after the epoch date.
                        DateTime StartTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                        foreach (long t in tradeResult.benchmark.time)
                        {
                            DateTime dateTime = StartTime.AddMilliseconds(t);
                            time.Add(dateTime.ToString("yyyy-MM-dd"));
                        }
                        // The page gets the whole accumulated series on every tick, not just the
                        // new batch, as time, strategy_return and shanghai_return arrays.
                        JObject json = new JObject();
                        json.Add("time", new JArray(time));
                        // Values are scaled to percent with two decimals, e.g. 0.12345 becomes
                        // "12.35".
                        json.Add("strategy_return", new JArray(tradeResult.overallReturn.value.Select(a => (a * 100).ToString("N2"))));
                        json.Add("shanghai_return", new JArray(tradeResult.benchmark.value.Select(a => (a * 100).ToString("N2"))));
                        if (webBrowser != null)
                        {
                            webBrowser.Browser.ExecuteJavaScriptAsync(string.Format("callJavascript({0})", json.ToString()));
                        }
                    }
                    // Reached after a failed result query too, so the rows are rebuilt and the
                    // timer rearmed either way.
                    this.InitializeData();
                    this.LoopTimer();
                }));
            }
            catch
            {
                // Rescheduled on the dispatcher, like the other polls, so it cannot race Dispose.
                this.Dispatcher.BeginInvoke(new Action(this.LoopTimer));
            }
        }

        /// <summary>
        /// 统计数据填充
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeData()
        {
            // Needs a non-null ResultCollection, so it can only run after OnApplyTemplate; the two
            // return rows pass true and the Sharpe and drawdown rows pass false as the third
            // argument.
            ResultCollection.Clear();
            ResultCollection.Add(new ResultModel("策略总收益", overall_return, true));
            ResultCollection.Add(new ResultModel("策略年化收益", year_return, true));
            ResultCollection.Add(new ResultModel("夏普比", sharpe, false));
            ResultCollection.Add(new ResultModel("最大回撤", max_drawdown, false));
        }
    }
}
