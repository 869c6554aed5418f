/*
 * Drives a plugin screen that submits a parameterised backtest to a remote API, polls its progress
 * and shows the results. When the plugin opens, OnOpened either resumes polling for an existing
 * BackTestID or fills in defaults. BackTestCommand either terminates the running backtest or runs
 * BackTest on a worker thread, which chains the creation calls and then starts the timer. Each
 * TimeManager tick pulls log text and detail batches from stored offsets, appends trade and
 * position rows, and buffers chart points; on completion it fills the summary ratios and win rate.
 * Log and chart output goes out as event-aggregator messages on group 168, and IsIdle keeps the
 * poll and LoadMoreCommand from fetching at the same time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;

using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.Views;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// KSAI回测
    /// </summary>
    [SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public class KSAIV1BackTestViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// 默认值
        /// </summary>
        private static readonly decimal defaultValue = -999999m;

        /// <summary>
        /// 回测中
        /// </summary>
        private bool isBefore = false;

        /// <summary>
        /// 计时器
        /// </summary>
        private Timer timer;

        /// <summary>
        /// 回测详情
        /// </summary>
        private string backTestDetailOffset = "0";

        /// <summary>
        /// 回测日志
        /// </summary>
        private string backTestLogOffset = "0";

        /// <summary>
        /// 回测数据
        /// </summary>
        private List<BackTestDetailInfo> backTestDetailInfo;

        /// <summary>
        /// 回测数据
        /// </summary>
        private List<BackTestData> myBackTestData;

        /// <summary>
        /// 个股K线视图
        /// </summary>
        private KSAIV1StockQuoteKChartView quoteKChartView;

        /// <summary>
        /// 初始化 <see cref="KSAIV1BackTestViewModel"/> 类的新实例。
        /// </summary>
        public KSAIV1BackTestViewModel()
        {
            // The collections and the chart buffer exist from construction, so OnOpened,
            // TimeManager and ResetBackTest can use them without null checks; InitZALBELIXIndex
            // later reads whatever has been put into BackTestParamsInfo by the time OnOpened runs.
            this.BackTestParamsInfo = new BackTestParamsV1();
            this.ShowParams = new ObservableCollection<ShowParamsData>();
            this.BackTestEntrust = new ObservableCollection<BackTestEntrustData>();
            this.BackTestPosition = new ObservableCollection<BackTestPositionData>();
            this.myBackTestData = new List<BackTestData>();
        }

        /// <summary>
        /// 回测频率
        /// </summary>
        public List<ComboxKeyValue> ComboxBackTestFrequency
        {
            // Builds a new list on every read; Key holds the enum member name and Value the
            // display text.
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue { Key = $"{BackTestFrequency.Day}", Value = "日"},
                    new ComboxKeyValue { Key = $"{BackTestFrequency.Minute}", Value = "分钟" }
                };
            }
        }

        /// <summary>
        /// 回测频率
        /// </summary>
        public string CurBackTestFrequency { get => GetValue(() => CurBackTestFrequency); set => SetValue(() => CurBackTestFrequency, value); }

        /// <summary>
        /// 回测名称
        /// </summary>
        public string BackTestName { get => GetValue(() => BackTestName); set => SetValue(() => BackTestName, value); }

        /// <summary>
        /// 回测资金
        /// </summary>
        public decimal BackTestFund { get => GetValue(() => BackTestFund); set => SetValue(() => BackTestFund, value); }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate { get => GetValue(() => StartDate); set => SetValue(() => StartDate, value); }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get => GetValue(() => EndDate); set => SetValue(() => EndDate, value); }

        /// <summary>
        /// 回测状态 未开始，回测中，已结束
        /// </summary>
        public string BackTestState { get => GetValue(() => BackTestState); set => SetValue(() => BackTestState, value); }

        /// <summary>
        /// 回测提示
        /// </summary>
        public string BackTestPrompt { get => GetValue(() => BackTestPrompt); set => SetValue(() => BackTestPrompt, value); }

        /// <summary>
        /// 回测参数信息
        /// </summary>
        public BackTestParamsV1 BackTestParamsInfo { get => GetValue(() => BackTestParamsInfo); set => SetValue(() => BackTestParamsInfo, value); }

        /// <summary>
        /// 显示参数
        /// </summary>
        public ObservableCollection<ShowParamsData> ShowParams { get => GetValue(() => ShowParams); set => SetValue(() => ShowParams, value); }

        /// <summary>
        /// 回测ID
        /// </summary>
        public string BackTestID { get => GetValue(() => BackTestID); set => SetValue(() => BackTestID, value); }

        /// <summary>
        /// 按键是否显示
        /// </summary>
        public bool IsButtonVisible { get => GetValue(() => IsButtonVisible); set => SetValue(() => IsButtonVisible, value); }

        /// <summary>
        /// 策略收益
        /// </summary>
        public decimal StragegyReturn { get => GetValue(() => StragegyReturn); set => SetValue(() => StragegyReturn, value); }

        /// <summary>
        /// 年化收益
        /// </summary>
        public decimal AnnualizedReturn { get => GetValue(() => AnnualizedReturn); set => SetValue(() => AnnualizedReturn, value); }

        /// <summary>
        /// 基准收益
        /// </summary>
        public decimal BenchmarkReturn { get => GetValue(() => BenchmarkReturn); set => SetValue(() => BenchmarkReturn, value); }

        /// <summary>
        /// 阿尔法
        /// </summary>
        public decimal Alpha { get => GetValue(() => Alpha); set => SetValue(() => Alpha, value); }

        /// <summary>
        /// 贝塔
        /// </summary>
        public decimal Beta { get => GetValue(() => Beta); set => SetValue(() => Beta, value); }

        /// <summary>
        /// 夏普比率
        /// </summary>
        public decimal Sharpe { get => GetValue(() => Sharpe); set => SetValue(() => Sharpe, value); }

        /// <summary>
        /// 索提诺比率
        /// </summary>
        public decimal Sortino { get => GetValue(() => Sortino); set => SetValue(() => Sortino, value); }

        /// <summary>
        /// 交易次数
        /// </summary>
        public int TradeNumber { get => GetValue(() => TradeNumber); set => SetValue(() => TradeNumber, value); }

        /// <summary>
        /// 盈利次数
        /// </summary>
        public int WinNumber { get => GetValue(() => WinNumber); set => SetValue(() => WinNumber, value); }

        /// <summary>
        /// 亏损次数
        /// </summary>
        public int LoseNumber { get => GetValue(() => LoseNumber); set => SetValue(() => LoseNumber, value); }

        /// <summary>
        /// 胜率
        /// </summary>
        public decimal WinRate { get => GetValue(() => WinRate); set => SetValue(() => WinRate, value); }

        /// <summary>
        /// 最大回撤
        /// </summary>
        public decimal MaxDrawdown { get => GetValue(() => MaxDrawdown); set => SetValue(() => MaxDrawdown, value); }

        /// <summary>
        /// 回测交易信息
        /// </summary>
        public ObservableCollection<BackTestEntrustData> BackTestEntrust { get => GetValue(() => BackTestEntrust); set => SetValue(() => BackTestEntrust, value); }

        /// <summary>
        /// 回测持仓信息
        /// </summary>
        public ObservableCollection<BackTestPositionData> BackTestPosition { get => GetValue(() => BackTestPosition); set => SetValue(() => BackTestPosition, value); }

        /// <summary>
        /// 插件打开
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();

            // The default is the first entry's Value (its display text), not its Key, and this
            // string is what BackTest later passes as the frequency.
            if (CurBackTestFrequency.IsEmpty())
            {
                CurBackTestFrequency = ComboxBackTestFrequency[0].Value;
            }

            // The timer is created dormant (infinite due time and period) and only SetTimeNumber
            // arms it; OnClosed disposes and nulls it, so a reopened plugin gets a fresh one.
            if (timer == null)
            {
                timer = new Timer(this.TimeManager, null, Timeout.Infinite, Timeout.Infinite);
            }

            this.IsButtonVisible = false;
            // A BackTestID already present on open means an existing run is being reattached:
            // isBefore records this, which later decides which state text is restored and how the
            // parameter list is filled, and polling starts at once with a zero delay.
            if (!string.IsNullOrEmpty(this.BackTestID))
            {
                this.isBefore = true;
                this.BackTestState = "回测中";
                this.SetTimeNumber(0);
            }
            else
            {
                // New-run defaults: fund 1,000,000 and a one-month window ending yesterday, e.g.
                // opened on the 15th, EndDate is the 14th and StartDate the 14th of the previous
                // month.
                this.BackTestName = "PiP回测";
                this.BackTestState = "未开始";
                this.BackTestFund = 1000000m;
                this.EndDate = DateTime.Today.AddDays(-1);
                this.StartDate = this.EndDate.AddMonths(-1);
            }

            // Runs after the branch above because it chooses its data source from isBefore.
            this.InitZALBELIXIndex();
        }

        /// <summary>
        /// 插件关闭
        /// </summary>
        public override void OnClosed()
        {
            // Disposing and nulling first means a tick that is still running cannot re-arm
            // anything, because SetTimeNumber uses a null-conditional call.
            this.timer?.Dispose();
            this.timer = null;
            // Clears the chart and drops buffered points, then clears the static id so nothing
            // else treats this run as current.
            this.UpdateZALBELIXIndex(true);
            QuantizationStatic.ZALBELIXBackTestId = null;
            base.OnClosed();
        }

        /// <summary>
        /// 回测命令
        /// </summary>
        public ICommand BackTestCommand
        {
            get
            {
                // A new command object is built on each read; the action branches on the current
                // state text, so one button both starts and stops a run.
                return new DelegateCommand(() =>
                {
                    if (this.BackTestState == "回测中")
                    {
                        // Saves the current prompt so it can be restored if the terminate call
                        // fails; the call runs off the UI thread.
                        this.BackTestState = "创建回测中";
                        var strTemp = this.BackTestPrompt;
                        this.BackTestPrompt = "";
                        Task.Run(() =>
                        {
                            var result = QuantizationStatic.GetApi().TemplateBackTestTerminate(this.BackTestID);

                            if (result.ErrorNo != 0)
                            {
                                MessageBox.Error($"取消回测失败：{result.ErrorInfo}", "错误");
                                this.BackTestState = "回测中";
                                this.BackTestPrompt = strTemp;
                            }
                            else
                            {
                                // After a successful terminate the state goes back to in-progress
                                // text for a reattached run and to not-started for a new one, and
                                // polling stops because -1 disables the timer.
                                this.BackTestState = this.isBefore ? "回测中" : "未开始";
                                this.BackTestPrompt = "";
                                this.SetTimeNumber(-1);
                            }
                        });
                    }
                    else
                    {
                        // Hides the buttons and shows the transitional state while BackTest makes
                        // its chain of API calls on a worker thread; BackTest sets the final state
                        // itself.
                        this.IsButtonVisible = false;
                        this.BackTestState = "创建回测中";
                        this.BackTestPrompt = "正在终止当前回测";
                        Task.Run(new Action(this.BackTest));
                    }
                });
            }
        }

        /// <summary>
        /// 加载更多
        /// </summary>
        public ICommand LoadMoreCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // IsIdle is shared with TimeManager, so a manual load and a poll never both
                    // read the log from the same backTestLogOffset and publish the same text
                    // twice.
                    if (!this.IsIdle)
                    {
                        return;
                    }

                    this.IsIdle = false;
                    // Runs synchronously on the calling thread; the offset moves on only when the
                    // reply has text, so an empty reply shows the "no more" box and the next
                    // request repeats the same offset.
                    var result = QuantizationStatic.GetApi().GetStrategyBacktestLog("DepPIPBackTest", this.BackTestID, this.backTestLogOffset);
                    if (result.ErrorNo == 0 && !string.IsNullOrEmpty(result.Result.log_content))
                    {
                        this.backTestLogOffset = result.Result.offset;
                        var message = new ZALBELIXBackTestLogMessage { LogType = "0", LogContent = result.Result.log_content, GroupId = 168 };
                        this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(message);
                    }
                    else
                    {
                        MessageBox.Info("暂无更多", "提示");
                    }

                    this.IsIdle = true;
                });
            }
        }

        /// <summary>
        /// 追加交易股票K线命令
        /// </summary>
        public DelegateCommand<BackTestEntrustData> KChartCommand
        {
            get
            {
                return new DelegateCommand<BackTestEntrustData>(a =>
                {
                    // Builds a per-date marker map for the clicked stock: 0 when that date has
                    // only buys, 1 only sells, 2 both. E.g. a buy on date D stores 0; a later sell
                    // on D differs from 0, so D becomes 2, and further rows on D leave it at 2.
                    var temp = new Dictionary<string, int>();
                    foreach (var item in this.BackTestEntrust)
                    {
                        if (a.StockCode == item.StockCode)
                        {
                            // Header rows carry no stock code or date, so they are skipped by the
                            // code comparison above unless the clicked row also has a null code.
                            if (temp.ContainsKey(item.EntrustDate))
                            {
                                var tempT = temp[item.EntrustDate];
                                if (tempT != 2)
                                {
                                    if ((item.EntrustBS == "买" ? 0 : 1) != tempT)
                                    {
                                        temp[item.EntrustDate] = 2;
                                    }
                                }
                            }
                            else
                            {
                                temp.Add(item.EntrustDate, item.EntrustBS == "买" ? 0 : 1);
                            }
                        }
                    }

                    // One chart window is kept and reused: created once, owned by the main window
                    // and centred, and afterwards reloaded with the new stock and markers,
                    // restored if minimised, shown and brought to front.
                    if (this.quoteKChartView == null)
                    {
                        this.quoteKChartView = new KSAIV1StockQuoteKChartView(a.StockCode, temp, a.EntrustDate) { Owner = QUABERIX.Core.QuaberixContext.MainWidow };
                        this.quoteKChartView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        this.quoteKChartView.Show();
                    }
                    else
                    {
                        this.quoteKChartView.InitStockQuoteKChart(a.StockCode, temp, a.EntrustDate);
                        if (this.quoteKChartView.WindowState == System.Windows.WindowState.Minimized)
                        {
                            this.quoteKChartView.WindowState = System.Windows.WindowState.Normal;
                        }

                        this.quoteKChartView.Show();
                        this.quoteKChartView.Activate();
                    }
                });
            }
        }

        /// <summary>
        /// 更新时间
        /// </summary>
        /// <param name="time">时间</param>
        private void SetTimeNumber(int time = 10000)
        {
            // Arms the timer as one-shot: due time `time` ms and period -1 (no repeat). 0 fires at
            // once, -1 stops it, and the default waits 10 seconds.
            this.timer?.Change(time, -1);
        }

        /// <summary>
        /// 计时器事件
        /// </summary>
        /// <param name="a">参数</param>
        private void TimeManager(object a)
        {
            // Runs on a timer thread; if another fetch is still running, it retries in 3 seconds
            // rather than overlapping it.
            if (!this.IsIdle)
            {
                this.SetTimeNumber(3000);
                return;
            }

            this.IsIdle = false;

            // The log is pulled before the detail query on every tick, so log messages keep
            // arriving even when the detail call reports an error.
            this.UpdateBackTestLog();

            // ErrorNo decides the branch: 0 with a result means a new batch; 1 means finished; 2
            // is an error that may end the run; 3 and anything else show the error text and retry
            // in 10 seconds.
            var result = QuantizationStatic.GetApi().TemplateBackTestDetailQuery(this.BackTestID, this.backTestDetailOffset);
            if (result.ErrorNo == 0 && result.Result != null)
            {
                this.BackTestPrompt = "当前回测进行中";
                // Stores the server's offset so the next query returns only later batches.
                this.backTestDetailOffset = result.Result.offset;

                if (result.Result.factor_info_list != null)
                {
                    foreach (var item in result.Result.factor_info_list)
                    {
                        // These points collect here and are pushed to the chart in batches by
                        // UpdateZALBELIXIndex.
                        this.myBackTestData.Add(new BackTestData
                        {
                            BenchmarkReturn = (double)item.benchmark_period_return,
                            PublishDate = int.Parse(item.publish_time.ToString("yyyyMMdd")),
                            StragegyReturn = (double)item.algorithm_period_return,
                            ExcessReturn = (double)item.algorithm_period_return - (double)item.benchmark_period_return,
                            DayIncome = (double)item.pnl,
                            BuyAmount = item.transactions?.Where(o => o.business_direction == "买入").Sum(o => o.business_amount) ?? 0,
                            SellAmount = item.transactions?.Where(o => o.business_direction == "卖出").Sum(o => o.business_amount) ?? 0
                        });

                        // A header row per day with the trade count; Operation false marks it as a
                        // heading rather than a clickable trade.
                        if (item.transactions != null && item.transactions.Count() > 0)
                        {
                            this.BackTestEntrust.Add(new BackTestEntrustData() { EntrustTitle = item.publish_time.ToString("yyyy-MM-dd") + "当日有" + item.transactions.Count() + "笔交易", Operation = false });
                        }

                        // A day's sells are listed before its buys, so CalculationWinRate, which
                        // walks rows in this order, closes a round on the sells before a same-day
                        // buy opens the next round.
                        if (item.transactions != null)
                        foreach (var itemE in item.transactions)
                        {
                            if (itemE.business_direction != "买入")
                            {
                                this.BackTestEntrust.Add(new BackTestEntrustData
                                {
                                    EntrustDate = itemE.create_time.ToString("yyyy-MM-dd"),
                                    EntrustTime = itemE.create_time.TimeOfDay == TimeSpan.FromHours(0) ? "--" : itemE.create_time.ToString("HH:mm:ss"),
                                    StockCode = itemE.stock_code,
                                    EntrustBS = "卖",
                                    BusinessPrice = itemE.business_price.ToString("0.00"),
                                    BusinessAmount = itemE.business_amount.ToString(),
                                    BusinessBalance = (itemE.business_price * itemE.business_amount).ToString("0.00"),
                                    EntrustFee = itemE.commission.ToString("0.00"),
                                    Operation = true
                                });
                            }
                        }

                        if (item.transactions != null)
                        foreach (var itemE in item.transactions)
                        {
                            if (itemE.business_direction == "买入")
                            {
                                this.BackTestEntrust.Add(new BackTestEntrustData
                                {
                                    EntrustDate = itemE.create_time.ToString("yyyy-MM-dd"),
                                    EntrustTime = itemE.create_time.TimeOfDay == TimeSpan.FromHours(0) ? "--" : itemE.create_time.ToString("HH:mm:ss"),
                                    StockCode = itemE.stock_code,
                                    EntrustBS = "买",
                                    BusinessPrice = itemE.business_price.ToString("0.00"),
                                    BusinessAmount = itemE.business_amount.ToString(),
                                    BusinessBalance = (itemE.business_price * itemE.business_amount).ToString("0.00"),
                                    EntrustFee = itemE.commission.ToString("0.00"),
                                    Operation = true
                                });
                            }
                        }

                        // Per-day totals: market sums position values plus ending cash, and
                        // earning sums unrealised gain over positions only.
                        decimal market = 0;
                        decimal earning = 0;

                        this.BackTestPosition.Add(new BackTestPositionData { PositionTitle = item.publish_time.ToString("yyyy-MM-dd") + "持仓股数" + item.positions.Count() + "只" });
                        foreach (var itemS in item.positions)
                        {
                            // For each holding, MarketValue = last × held and AccumulatedEarning =
                            // (last − cost) × held; e.g. last 10.50, cost 10.00, 1000 held gives
                            // 10500.00 and 500.00.
                            this.BackTestPosition.Add(new BackTestPositionData
                            {
                                PositionTime = item.publish_time.TimeOfDay == TimeSpan.FromHours(0) ? "--" : item.publish_time.ToString("HH:mm:ss"),
                                StockCode = itemS.stock_code,
                                LastPrice = itemS.last_price.ToString(),
                                PositionAmount = itemS.hold_amount.ToString(),
                                OpenAvgPrice = itemS.cost_basis.ToString(),
                                MarketValue = (itemS.last_price * itemS.hold_amount).ToString("0.00"),
                                AccumulatedEarning = ((itemS.last_price - itemS.cost_basis) * itemS.hold_amount).ToString("0.00")
                            });
                            market = market + (itemS.last_price * itemS.hold_amount);
                            earning = earning + ((itemS.last_price - itemS.cost_basis) * itemS.hold_amount);
                        }

                        this.BackTestPosition.Add(new BackTestPositionData { PositionTime = "当日收盘时账户可用资金", MarketValue = item.ending_cash.ToString("0.00") });
                        // Ending cash is counted in the total market value but not in total
                        // earning.
                        market = market + item.ending_cash;

                        this.BackTestPosition.Add(new BackTestPositionData { MarketValue = "总市值：" + market.ToString("0.00"), AccumulatedEarning = "总盈亏：" + earning.ToString("0.00") });
                    }

                    // Only the latest non-empty batch is kept. When the run finishes, its last element
                    // supplies the summary ratios.
                    if (result.Result.factor_info_list.Any())
                    {
                        this.backTestDetailInfo = result.Result.factor_info_list;
                    }
                }

                // More batches may be waiting, so the next poll runs after only 100 ms.
                this.SetTimeNumber(100);
            }
            else if (result.ErrorNo == 1)
            {
                // Finished: the state is restored by isBefore, polling stops, and the summary is
                // filled from the last element of the last non-empty batch, if any batch arrived
                // since ResetBackTest.
                this.BackTestState = this.isBefore ? "回测中" : "未开始";
                this.BackTestPrompt = "回测任务已完成";
                this.SetTimeNumber(-1);
                if (this.backTestDetailInfo != null)
                {
                    var finalDO = this.backTestDetailInfo.Last();
                    this.StragegyReturn = finalDO.algorithm_period_return;
                    this.AnnualizedReturn = finalDO.annualized_return;
                    this.BenchmarkReturn = finalDO.benchmark_period_return;
                    this.Alpha = finalDO.alpha;
                    this.Beta = finalDO.beta;
                    this.Sharpe = finalDO.sharpe;
                    this.Sortino = finalDO.sortino;
                    this.TradeNumber = finalDO.number_of_transactions;
                    this.MaxDrawdown = finalDO.max_drawdown;
                    // Runs after all trade rows are in BackTestEntrust, because it walks the whole
                    // list.
                    this.CalculationWinRate();
                }

                // Flushes remaining buffered chart points, then shows the buttons again.
                this.UpdateZALBELIXIndex(false);
                this.IsButtonVisible = true;
            }
            else if (result.ErrorNo == 2)
            {
                // Shows the error and flushes the chart; TerminateBackTest returns true only if
                // the full log has text, in which case that text is published and polling stops;
                // otherwise the tick retries in 10 seconds.
                this.BackTestPrompt = result.ErrorInfo;
                this.UpdateZALBELIXIndex(false);
                if (this.TerminateBackTest())
                {
                    this.BackTestState = this.isBefore ? "回测中" : "未开始";
                    this.BackTestPrompt = "策略回测终止，请重新提交回测";
                    this.SetTimeNumber(-1);
                }
                else
                {
                    this.SetTimeNumber(10000);
                }
            }
            else if (result.ErrorNo == 3)
            {
                this.BackTestPrompt = result.ErrorInfo;
                this.UpdateZALBELIXIndex(false);
                this.SetTimeNumber(10000);
            }
            else
            {
                if (!string.IsNullOrEmpty(result.ErrorInfo))
                {
                    this.BackTestPrompt = result.ErrorInfo;
                }

                this.UpdateZALBELIXIndex(false);
                this.SetTimeNumber(10000);
            }

            this.IsIdle = true;
        }

        /// <summary>
        /// 初始化参数显示
        /// </summary>
        private void InitZALBELIXIndex()
        {
            // defaultValue acts as an "unset" marker: a numeric parameter is listed only when it
            // is greater than -999999, and a flag only when it equals 1. A new run lists the local
            // BackTestParamsInfo; a reattached run has no local values, so AddShowParams queries
            // them on a worker thread.
            if (!this.isBefore)
            {
                if (this.BackTestParamsInfo.BuyPrice > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("买入参考比例值：" + this.BackTestParamsInfo.BuyPrice + ""));
                }

                if (this.BackTestParamsInfo.ProfitPrice > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("止盈参考比例值：" + this.BackTestParamsInfo.ProfitPrice + ""));
                }

                if (this.BackTestParamsInfo.LossPrice > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("止损参考比例值：" + this.BackTestParamsInfo.LossPrice + ""));
                }

                if (this.BackTestParamsInfo.BasicFund > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("每笔交易金额：" + this.BackTestParamsInfo.BasicFund + "元"));
                }

                if (this.BackTestParamsInfo.SinglePrecent > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("主板单股持仓比例：" + this.BackTestParamsInfo.SinglePrecent + "%"));
                }

                if (this.BackTestParamsInfo.SingleFund > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("主板单股买进资金：" + this.BackTestParamsInfo.SingleFund + "元"));
                }

                if (this.BackTestParamsInfo.HoldNumber > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("最大持仓数：" + this.BackTestParamsInfo.HoldNumber + "支"));
                }

                if (this.BackTestParamsInfo.CheckAutoPurchase == 1)
                {
                    this.ShowParams.Add(new ShowParamsData("自动申购"));
                }

                if (this.BackTestParamsInfo.CheckAutoRepo == 1)
                {
                    this.ShowParams.Add(new ShowParamsData("自动逆回购"));
                }

                if (!string.IsNullOrEmpty(this.BackTestParamsInfo.StrategyIds))
                {
                    this.ShowParams.Add(new ShowParamsData("因子模型：" + this.BackTestParamsInfo.StrategyIds));
                }
            }
            else
            {
                Task.Run(new Action(this.AddShowParams));
            }
        }

        /// <summary>
        /// 重置参数
        /// </summary>
        private void ResetBackTest()
        {
            // Called after a successful build and before BackTestID changes: both offsets return
            // to "0" so the new run is read from its start, and the summary, rows and chart are
            // cleared.
            this.backTestDetailOffset = "0";
            this.backTestLogOffset = "0";
            this.StragegyReturn = 0m;
            this.AnnualizedReturn = 0m;
            this.BenchmarkReturn = 0m;
            this.Alpha = 0m;
            this.Beta = 0m;
            this.Sharpe = 0m;
            this.Sortino = 0m;
            this.TradeNumber = 0;
            this.MaxDrawdown = 0m;
            this.WinNumber = 0;
            this.LoseNumber = 0;
            this.WinRate = 0m;
            this.BackTestEntrust.Clear();
            this.BackTestPosition.Clear();
            this.UpdateZALBELIXIndex(true);
            // Publishes a message of type "BackTestSucceed" on the log channel, then drops the
            // stored batch so a run that finishes with no batches leaves the summary at zero.
            var message = new ZALBELIXBackTestLogMessage { LogType = "BackTestSucceed", GroupId = 168 };
            this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(message);
            this.backTestDetailInfo = null;
        }

        /// <summary>
        /// 更新回测日志
        /// </summary>
        private void UpdateBackTestLog()
        {
            // Does the same as LoadMoreCommand but quietly: the offset moves on and a type "0"
            // message is published only when there is new text.
            var result = QuantizationStatic.GetApi().GetStrategyBacktestLog("DepPIPBackTest", this.BackTestID, this.backTestLogOffset);
            if (result.ErrorNo == 0 && !string.IsNullOrEmpty(result.Result.log_content))
            {
                this.backTestLogOffset = result.Result.offset;
                var message = new ZALBELIXBackTestLogMessage { LogType = "0", LogContent = result.Result.log_content, GroupId = 168 };
                this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(message);
            }
        }

        /// <summary>
        /// 终止回测
        /// </summary>
        /// <returns>是否终止回测</returns>
        private bool TerminateBackTest()
        {
            // Re-reads the whole log from offset "0" without touching backTestLogOffset; non-empty
            // text is published on the UI thread as type "2" and returns true, otherwise it
            // returns false.
            var result = QuantizationStatic.GetApi().GetStrategyBacktestLog("DepPIPBackTest", this.BackTestID, "0");
            if (result.ErrorNo == 0 && !string.IsNullOrEmpty(result.Result.log_content))
            {
                Execute.OnUIThread(() =>
                {
                    var message = new ZALBELIXBackTestLogMessage { LogType = "2", LogContent = result.Result.log_content, GroupId = 168 };
                    this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(message);
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// 计算胜率
        /// </summary>
        private void CalculationWinRate()
        {
            int win = 0;
            int lose = 0;
            decimal temp = 0m;
            if (this.BackTestEntrust != null)
            {
                // Groups rows by distinct stock code; rows whose code IsEmpty reports as empty,
                // such as day headers, are skipped.
                var list = this.BackTestEntrust.Select(o => o.StockCode).Distinct().ToList();
                decimal buy = 0, ret = 0;
                foreach (var stock in list)
                {
                    if (stock.IsEmpty())
                    {
                        continue;
                    }

                    var stockList = this.BackTestEntrust.Where(i => i.StockCode == stock);
                    foreach (var item in stockList)
                    {
                        // Within a stock, buy balances add up in buy and sell balances in ret; a
                        // buy that arrives after sells closes the previous round. A round is a
                        // loss when buy + ret > 0 and a win otherwise, e.g. buys 1000.00 with
                        // sells −1100.00 give −100 → win, while with sells −900.00 they give 100 →
                        // loss.
                        if (item.EntrustBS == "买")
                        {
                            if (ret != 0)
                            {
                                if (buy + ret > 0)
                                {
                                    lose++;
                                }
                                else
                                {
                                    win++;
                                }

                                buy = 0;
                                ret = 0;
                            }

                            buy += decimal.Parse(item.BusinessBalance);
                        }
                        else
                        {
                            ret += decimal.Parse(item.BusinessBalance);
                        }
                    }

                    // A final round with sells is scored at the end of the stock; buys with no
                    // later sell are not counted. Both sums are reset before the next stock.
                    if (ret != 0)
                    {
                        if (buy + ret > 0)
                        {
                            lose++;
                        }
                        else
                        {
                            win++;
                        }
                    }

                    buy = 0;
                    ret = 0;
                }
            }

            // WinRate is a fraction: e.g. 3 wins and 1 loss give 3 / 4 = 0.75; with no rounds it
            // stays 0, which avoids dividing by zero.
            if (win > 0 || lose > 0)
            {
                temp = win / (decimal)(win + lose);
            }

            this.WinNumber = win;
            this.LoseNumber = lose;
            this.WinRate = temp;
        }

        /// <summary>
        /// 更新KSAI指标
        /// </summary>
        /// <param name="isClear">是否清空</param>
        private void UpdateZALBELIXIndex(bool isClear = false)
        {
            // Clearing publishes a null chart object and drops buffered points; after that nothing
            // is left to send, so only the clear goes out.
            if (isClear)
            {
                var message = new ZALBELIXBacktestChartMessage { ChartObject = null, GroupId = 168 };
                this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Publish(message);
                this.myBackTestData.Clear();
            }

            // Otherwise sends all points buffered since the last flush and empties the buffer, so
            // each point is published once.
            if (this.myBackTestData.Count > 0)
            {
                var message = new ZALBELIXBacktestChartMessage { ChartObject = this.myBackTestData, GroupId = 168 };
                this.EventAggregator.GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Publish(message);
                this.myBackTestData.Clear();
            }
        }

        /// <summary>
        /// 回测
        /// </summary>
        private void BackTest()
        {
            // The order of steps matters: each call needs the one before it. Parameters are
            // stored, a strategy is created (strategy_id), its info yields backtest_id and
            // content, backtest parameters are created, and the build runs with dates as
            // yyyy-MM-dd. The build's backtest_id becomes BackTestID.
            IList<KeyValuePair<string, string>> Params = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("model_strategy_name", "DepPIPBackTest"),//策略名称
                new KeyValuePair<string, string>("buy_refer_ratio", this.BackTestParamsInfo.BuyPrice.ToString()),//买入参考比例值
                new KeyValuePair<string, string>("profit_refer_ratio", this.BackTestParamsInfo.ProfitPrice.ToString()),//止盈参考比例值
                new KeyValuePair<string, string>("loss_refer_ratio", this.BackTestParamsInfo.LossPrice.ToString()),//止损参考比例值
                new KeyValuePair<string, string>("capital_of_transaction", this.BackTestParamsInfo.BasicFund.ToString()),//每笔交易金额比例
                new KeyValuePair<string, string>("capital_use_ratio", this.BackTestParamsInfo.SinglePrecent.ToString()),//主板单股持仓比例
                new KeyValuePair<string, string>("capital_of_per_share", this.BackTestParamsInfo.SingleFund.ToString()),//主板单股资金
                new KeyValuePair<string, string>("max_position", this.BackTestParamsInfo.HoldNumber.ToString()),//最大持仓数
                new KeyValuePair<string, string>("IPO_flag", this.BackTestParamsInfo.CheckAutoPurchase.ToString()),//IPO新股申购打新标记
                new KeyValuePair<string, string>("RR_flag", this.BackTestParamsInfo.CheckAutoRepo.ToString()),//逆回购自动参与打新资金标记
                new KeyValuePair<string, string>("strategy_model_ids", this.BackTestParamsInfo.StrategyIds)//股票选择策略
            };
            var result2 = QuantizationStatic.GetApi().TradeTemplateParamsAdd("DepPIPBackTest", "backtest", Params);
            if (result2.ErrorNo == 0)
            {
                var result3 = QuantizationStatic.GetApi().TradeTemplateStrategyAdd("DepPIPBackTest");
                if (result3.ErrorNo == 0 && result3.Result != null && !string.IsNullOrEmpty(result3.Result.strategy_id))
                {
                    var result4 = QuantizationStatic.GetApi().TemplateStrategyInfoQuery(result3.Result.strategy_id);
                    if (result4.ErrorNo == 0 && result4.Result != null && !string.IsNullOrEmpty(result4.Result.backtest_id))
                    {
                        var result5 = QuantizationStatic.GetApi().TemplateBackTestParamsInfoCreate("DepPIPBackTest", result4.Result.backtest_id);
                        if (result5.ErrorNo == 0)
                        {
                            var result1 = QuantizationStatic.GetApi().TemplateBackTestBuild("DepPIPBackTest", result4.Result.backtest_id, this.CurBackTestFrequency, this.StartDate.ToString("yyyy-MM-dd"), this.EndDate.ToString("yyyy-MM-dd"), this.BackTestFund.ToString(), result4.Result.content, result3.Result.strategy_id);
                            // On success the old results are reset before the new BackTestID is
                            // set and polling starts at once; isBefore is left unchanged.
                            if (result1.ErrorNo == 0)
                            {
                                this.ResetBackTest();
                                this.BackTestID = result1.Result.backtest_id;
                                this.BackTestState = "回测中";
                                this.SetTimeNumber(0);
                            }
                            else
                            {
                                // Every failed step restores the not-started state, clears the
                                // prompt and shows an error naming the step that failed.
                                this.BackTestState = "未开始";
                                this.BackTestPrompt = "";
                                MessageBox.Error("创建回测失败：" + result1.ErrorInfo, "错误");
                            }
                        }
                        else
                        {
                            this.BackTestState = "未开始";
                            this.BackTestPrompt = "";
                            MessageBox.Error("创建模版回测失败：" + result5.ErrorInfo, "错误");
                        }
                    }
                    else
                    {
                        this.BackTestState = "未开始";
                        this.BackTestPrompt = "";
                        MessageBox.Error("创建模版策略失败：" + result4.ErrorInfo, "错误");
                    }
                }
                else
                {
                    this.BackTestState = "未开始";
                    this.BackTestPrompt = "";
                    MessageBox.Error("创建策略失败：" + result3.ErrorInfo, "错误");
                }
            }
            else
            {
                this.BackTestState = "未开始";
                this.BackTestPrompt = "";
                MessageBox.Error("创建交易参数失败：" + result2.ErrorInfo, "错误");
            }
        }

        /// <summary>
        /// 添加参数
        /// </summary>
        private void AddShowParams()
        {
            // The same backtest_id filter is used for both queries: first the buy/sell parameters,
            // then the factor models.
            IList<KeyValuePair<string, string>> Params = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("backtest_id", this.BackTestID),//回测ID
            };
            var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery("DepPIPBackTest", "backtest", "zalbelix_bs_params", Params);
            if (result.ErrorNo == 0 && result.Result != null && result.Result.zalbelix_bs_params != null)
            {
                var temp = result.Result.zalbelix_bs_params;
                // Same sentinel rules as the local branch of InitZALBELIXIndex, applied to the
                // server's field names.
                if (temp.buy_refer_ratio > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("买入参考比例值：" + temp.buy_refer_ratio + ""));
                }

                if (temp.profit_refer_ratio > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("止盈参考比例值：" + temp.profit_refer_ratio + ""));
                }

                if (temp.loss_refer_ratio > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("止损参考比例值：" + temp.loss_refer_ratio + ""));
                }

                if (temp.capital_of_transaction > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("每笔交易金额：" + temp.capital_of_transaction + "元"));
                }

                if (temp.capital_use_ratio > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("主板单股持仓比例：" + temp.capital_use_ratio + "%"));
                }

                if (temp.capital_of_per_share > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("主板单股买进资金：" + temp.capital_of_per_share + "元"));
                }

                if (temp.max_position > defaultValue)
                {
                    this.ShowParams.Add(new ShowParamsData("最大持仓数：" + temp.max_position + "支"));
                }

                if (temp.IPO_flag == 1)
                {
                    this.ShowParams.Add(new ShowParamsData("自动申购"));
                }

                if (temp.RR_flag == 1)
                {
                    this.ShowParams.Add(new ShowParamsData("自动逆回购"));
                }
            }

            var result1 = QuantizationStatic.GetApi().TradeTemplateParamsQuery("DepPIPBackTest", "backtest", "zalbelix_factor_params", Params);
            if (result1.ErrorNo == 0 && result1.Result != null && result1.Result.zalbelix_factor_params != null)
            {
                // Joins the model names with a full-width comma, e.g. models A and B give
                // "因子模型：A，B"; an empty list still adds the row, with no names.
                string model = "";
                foreach (var item in result1.Result.zalbelix_factor_params)
                {
                    if (model == "")
                    {
                        model = item.model;
                    }
                    else
                    {
                        model = model + "，" + item.model;
                    }
                }

                this.ShowParams.Add(new ShowParamsData("因子模型：" + model));
            }
        }
    }
}
