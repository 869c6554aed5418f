/*
 * Runs a strategy backtest screen in one of two modes: it starts a new backtest from the
 * parameters in BackTestParamsInfo, or, when BackTestID is already set on open, it attaches to an
 * existing one. A one-shot System.Threading.Timer drives OnTimer, which polls the detail query
 * from curLogOffset and the algorithm log from backLogOffset, appending day rows to the entrust
 * and position collections and to a chart buffer, then branches on the returned ErrorNo. IsIdle is
 * shared by OnTimer and LoadMoreCommand so that only one of them queries at a time. Chart data,
 * logs and results reach other views as EventAggregator messages tagged with GroupId 168. OnOpened
 * creates the timer before anything can arm it, and OnClosed disposes it and clears the chart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.Views;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 量化回测
    /// </summary>
    public class ZALBELIXBackTestViewModel : Plugin
    {
        #region 私有字段
        /// <summary>
        /// 是否从getall界面进来
        /// </summary>
        bool isFromGetAll = false;
        /// <summary>
        /// 定时刷新
        /// </summary>
        System.Threading.Timer m_refreshTimer = null;
        /// <summary>
        /// 回测详情查询位置
        /// </summary>
        string curLogOffset = "0";

        /// <summary>
        /// 算法回测日志记录位置
        /// </summary>
        string backLogOffset = "0";
        
        /// <summary>
        /// 缓存回测数据
        /// </summary>
        List<BackTestDetailInfo> m_BacktestDetailInfoList = null;

        /// <summary>
        /// ipae界面查询的数据
        /// </summary>
        List<BackTestData> m_DateTestResult = new List<BackTestData>();

        /// <summary>
        /// Holds the single K-line chart window, created on the first KChartCommand and reused for
        /// later ones.
        /// </summary>
        private ZALBELIXStockQuoteKChartView ZALBELIXStockQuoteKChartView;

        /// <summary>
        /// Sentinel for "not set": DealWithParam shows a numeric parameter only when it is greater
        /// than this value.
        /// </summary>
        private const decimal UNLIMITEDPRICE = -999999;
        #endregion
        #region 构造函数
        /// <summary>
        /// The collections are created here so that OnTimer, ClearData and DealWithParam can add to
        /// or clear them without null checks.
        /// </summary>
        public ZALBELIXBackTestViewModel()
        {
            // Offset "0" makes the first detail and log queries start from the beginning.
            curLogOffset = "0";
            backLogOffset = "0";
            BackTestParamsInfo = new BackTestParams();
            ShowParams = new ObservableCollection<ShowParamsDataV2>();
            BackTestEntrust = new ObservableCollection<BackTestEntrustData>();
            BackTestPosition = new ObservableCollection<BackTestPositionData>();
        }
        #endregion
        #region 绑定属性
        /// <summary>
        /// 回测频率
        /// </summary>
        public List<ComboxKeyValue> ComboxBackTestFrequency
        {
            // A new list is built on every read; OnOpened takes element 0, so "1d" is the default
            // frequency.
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue
                    { Key = "1d", Value = "日回测"},
                    new ComboxKeyValue
                    { Key = "1m", Value = "分钟回测"}

                };
            }
        }

        /// <summary>
        /// 选中值
        /// </summary>
        public string CurBackTestFrequency
        {
            // Holds the Key of the chosen ComboxBackTestFrequency entry; CreatBackTest passes it
            // unchanged to TemplateBackTestBuild.
            get { return GetValue(() => CurBackTestFrequency); }
            set { SetValue(() => CurBackTestFrequency, value); }
        }

        /// <summary>
        /// 回测名称
        /// </summary>
        public string BackTestName
        {
            // OnOpened gives it a default for a new backtest; CreatBackTest does not send it.
            get { return GetValue(() => BackTestName); }
            set { SetValue(() => BackTestName, value); }
        }

        /// <summary>
        /// 初始资金
        /// </summary>
        public decimal BackTestFund
        {
            // Sent to TemplateBackTestBuild as a string through ToString(); OnOpened defaults it
            // to 1000000 for a new backtest.
            get { return GetValue(() => BackTestFund); }
            set { SetValue(() => BackTestFund, value); }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate
        {
            // Sent as yyyyMMdd; for a new backtest OnOpened sets it to one month before EndDate.
            get { return GetValue(() => StartDate); }
            set { SetValue(() => StartDate, value); }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate
        {
            // Sent as yyyyMMdd; for a new backtest OnOpened sets it to yesterday.
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        /// <summary>
        /// 回测状态
        /// </summary>
        public string BackTestState
        {
            // Serves as both the button text and the state: "开始回测", "正在启动", "回测中", "正在停止" or
            // "回测完成". BackTestCommand branches on the exact string "回测中".
            get { return GetValue(() => BackTestState); }
            set { SetValue(() => BackTestState, value); }
        }

        /// <summary>
        /// 回测提示
        /// </summary>
        public string BackTestPrompt
        {
            // Progress or error text; on a stop request BackTestCommand saves it and restores it
            // if termination fails.
            get { return GetValue(() => BackTestPrompt); }
            set { SetValue(() => BackTestPrompt, value); }
        }
       
        /// <summary>
        /// 回测参数
        /// </summary>
        public BackTestParams BackTestParamsInfo
        {
            // Source of the values CreatBackTest sends and that DealWithParam shows for a new
            // backtest.
            get { return GetValue(() => BackTestParamsInfo); }
            set { SetValue(() => BackTestParamsInfo, value); }
        }

        /// <summary>
        /// 页面参数
        /// </summary>
        public ObservableCollection<ShowParamsDataV2> ShowParams
        {
            // Rows shown as parameters; rows built with a DetailsParams value can be opened
            // through ViewCommand.
            get { return GetValue(() => ShowParams); }
            set { SetValue(() => ShowParams, value); }
        }

        /// <summary>
        /// 回测的ID
        /// </summary>
        public string BackTestID
        {
            // A non-empty value on open means "attach to this backtest". Otherwise CreatBackTest
            // sets it from the build result. The polling and log queries all use it.
            get { return GetValue(() => BackTestID); }
            set { SetValue(() => BackTestID, value); }
        }

        /// <summary>
        /// 按钮是否可用
        /// </summary>
        public bool IsButtonVisible
        {
            // Set false on open and when a run starts; only the ErrorNo 1 branch of OnTimer sets
            // it back to true.
            get { return GetValue(() => IsButtonVisible); }
            set { SetValue(() => IsButtonVisible, value); }
        }

        /// <summary>
        /// 策略收益率
        /// </summary>
        public decimal StragegyReturn
        {
            // This and the statistics below are copied from the last cached detail row when
            // OnTimer sees ErrorNo 1, and ClearData sets them to zero.
            get { return GetValue(() => StragegyReturn); }
            set { SetValue(() => StragegyReturn, value); }
        }

        /// <summary>
        /// 年化收益率
        /// </summary>
        public decimal AnnualizedReturn
        {
            get { return GetValue(() => AnnualizedReturn); }
            set { SetValue(() => AnnualizedReturn, value); }
        }

        /// <summary>
        /// 基准收益率
        /// </summary>
        public decimal BenchmarkReturn
        {
            get { return GetValue(() => BenchmarkReturn); }
            set { SetValue(() => BenchmarkReturn, value); }
        }

        /// <summary>
        /// Alpha
        /// </summary>
        public decimal Alpha
        {
            get { return GetValue(() => Alpha); }
            set { SetValue(() => Alpha, value); }
        }

        /// <summary>
        /// Beta
        /// </summary>
        public decimal Beta
        {
            get { return GetValue(() => Beta); }
            set { SetValue(() => Beta, value); }
        }

        /// <summary>
        /// 夏普比率
        /// </summary>
        public decimal Sharpe
        {
            get { return GetValue(() => Sharpe); }
            set { SetValue(() => Sharpe, value); }
        }

        /// <summary>
        /// 索提诺比率
        /// </summary>
        public decimal Sortino
        {
            get { return GetValue(() => Sortino); }
            set { SetValue(() => Sortino, value); }
        }

        /// <summary>
        /// 交易次数
        /// </summary>
        public int TradeNumber
        {
            // Taken from number_of_transactions; WinNumber and LoseNumber come from CalWinData
            // instead.
            get { return GetValue(() => TradeNumber); }
            set { SetValue(() => TradeNumber, value); }
        }

        /// <summary>
        /// 盈利次数
        /// </summary>
        public int WinNumber
        {
            get { return GetValue(() => WinNumber); }
            set { SetValue(() => WinNumber, value); }
        }

        /// <summary>
        /// 亏损次数
        /// </summary>
        public int LoseNumber
        {
            get { return GetValue(() => LoseNumber); }
            set { SetValue(() => LoseNumber, value); }
        }

        /// <summary>
        /// 胜率
        /// </summary>
        public decimal WinRate
        {
            // A fraction from 0 to 1, not a percentage: 3 wins and 1 loss give 0.75.
            get { return GetValue(() => WinRate); }
            set { SetValue(() => WinRate, value); }
        }

        /// <summary>
        /// 最大回撤
        /// </summary>
        public decimal MaxDrawdown
        {
            get { return GetValue(() => MaxDrawdown); }
            set { SetValue(() => MaxDrawdown, value); }
        }

        /// <summary>
        /// 交易信息
        /// </summary>
        public ObservableCollection<BackTestEntrustData> BackTestEntrust
        {
            // Mixes day header rows (Operation false, no StockCode) with trade rows (Operation
            // true); CalWinData and KChartCommand rely on header rows having no stock code.
            get { return GetValue(() => BackTestEntrust); }
            set { SetValue(() => BackTestEntrust, value); }
        }

        /// <summary>
        /// 持仓信息
        /// </summary>
        public ObservableCollection<BackTestPositionData> BackTestPosition
        {
            // For each day: a header row, one row per position, a cash row, then a total row.
            get { return GetValue(() => BackTestPosition); }
            set { SetValue(() => BackTestPosition, value); }
        }
        #endregion
        #region 重写方法
        /// <summary>
        /// 重写Open方法
        /// </summary>
        public override void OnOpened()
        {
            // The base is opened before the view model fills its own state.
            base.OnOpened();
            //页面初始化
            if (string.IsNullOrEmpty(CurBackTestFrequency))
            {
                // Keeps a frequency chosen before opening and only fills it in when empty.
                CurBackTestFrequency = ComboxBackTestFrequency[0].Key;
            }
            if (null == m_refreshTimer)
            {
                // Both due time and period are Infinite, so the timer stays idle until
                // HandleOutTime arms it, and each arming fires once.
                m_refreshTimer = new System.Threading.Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
            }
            // Results stay hidden until a backtest finishes.
            IsButtonVisible = false;
            if (!string.IsNullOrEmpty(BackTestID))
            {
                // Latches the attach mode; it decides the state text shown after a finish or stop
                // and where DealWithParam reads parameters from.
                isFromGetAll = true;
                BackTestState = "回测中";
                //请求回测结果
                HandleOutTime(0);
            }
            else
            {
                // New-backtest defaults; they are not applied when attaching, so those fields keep
                // whatever was set beforehand.
                BackTestName = "自定义回测";
                BackTestState = "开始回测";
                BackTestFund = 1000000;
                EndDate = DateTime.Today.AddDays(-1);
                StartDate = EndDate.AddMonths(-1);
            }
            // Runs after the branch because it reads isFromGetAll.
            DealWithParam();
        }

        /// <summary>
        /// 重写Close方法
        /// </summary>
        public override void OnClosed()
        {
            // After Dispose the field is nulled, so any later HandleOutTime call, including one
            // from a callback still running, does nothing through the null-conditional operator.
            m_refreshTimer?.Dispose();
            m_refreshTimer = null;
            // Sends a null chart to subscribers and drops buffered chart rows.
            PublishChart(true);
            // Clears the shared static id when the screen closes.
            QuantizationStatic.ZALBELIXBackTestId = null;
            base.OnClosed();
        }
        #endregion
        #region 绑定事件
        /// <summary>
        /// 开始回测点击事件
        /// </summary>
        public System.Windows.Input.ICommand BackTestCommand
        {
            // A new command object is returned on every read of the property.
            get
            {
                return new DelegateCommand(() =>
                {
                    // Any state text other than "回测中" takes the start branch below.
                    if (BackTestState == "回测中")
                    {
                        BackTestState = "正在停止";
                        // Kept so the previous prompt can be restored if termination fails.
                        string strTemp = BackTestPrompt;
                        BackTestPrompt = "正在停止回测";
                        // Termination runs on a worker thread so the click returns at once; the
                        // state text changes immediately to show the request.
                        Task.Run(() =>
                        {
                            var result = QuantizationStatic.GetApi().TemplateBackTestTerminate(BackTestID);
                            if (result.ErrorNo != 0)
                            {
                                // On failure the state goes back to "回测中" so the button still
                                // offers to stop.
                                MessageBox.Error("回测终止报错-" + result.ErrorInfo, "提示");
                                BackTestState = "回测中";
                                BackTestPrompt = strTemp;
                            }
                            else
                            {
                                // An attached backtest shows "回测完成", a new one goes back to "开始回测"
                                // so it can be run again.
                                BackTestState = isFromGetAll ? "回测完成" : "开始回测";
                                BackTestPrompt = "";
                                // -1 equals Timeout.Infinite, so this stops further polling; a
                                // callback already started still runs to its end.
                                HandleOutTime(-1);
                            }
                        });
                    }
                    else
                    {
                        // The whole creation chain in CreatBackTest runs on a worker thread; that
                        // method sets the state and prompt on success and on each failure.
                        IsButtonVisible = false;
                        BackTestState = "正在启动";
                        BackTestPrompt = "正在初始化回测";
                        Task.Run(() =>
                        {
                            CreatBackTest();
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 拉取数据
        /// </summary>
        public System.Windows.Input.ICommand LoadMoreCommand
        {
            // Fetches algorithm log entries on demand, in the same way as LogInfo but on the
            // calling thread and with a message when nothing is new.
            get
            {
                return new DelegateCommand(() =>
                {
                    // Skips the click while OnTimer or an earlier click is still querying.
                    if (!IsIdle)
                    {
                        return;
                    }
                    IsIdle = false;
                    // Log type "0" from backLogOffset; the offset moves forward only when content
                    // comes back, so an empty reply leaves it unchanged.
                    var result = QuantizationStatic.GetApi().GetStrategyBacktestLog("0", BackTestID, backLogOffset);
                    if (result.ErrorNo == 0 && !string.IsNullOrEmpty(result.Result.log_content))
                    {
                        backLogOffset = result.Result.offset;
                        ZALBELIXBackTestLogMessage message = new ZALBELIXBackTestLogMessage()
                        {
                            LogType = "0",
                            LogContent = result.Result.log_content,
                            GroupId = 168
                        };
                       // Subscribers with GroupId 168 receive the new log text.
                       EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(message);
                    }
                    else
                    {
                        MessageBox.Info("当前没有最新日志", "提示");
                    }
                    // Releases the guard so OnTimer can run its next poll.
                    IsIdle = true;
                });
            }
        }
        /// <summary>
        /// 打开K线图
        /// </summary>
        public DelegateCommand<BackTestEntrustData> KChartCommand
        {
            // Builds a per-date marker map for the clicked row's stock and opens or refreshes the
            // chart window with it.
            get
            {
                return new DelegateCommand<BackTestEntrustData>((o) =>
                {
                   // Date (yyyyMMdd) to marker: 0 means only buys that day, 1 only sells, 2 both.
                   Dictionary<string, int> entrustDatas = new Dictionary<string, int>();
                    foreach (var item in BackTestEntrust)
                    {
                        if (o.StockCode == item.StockCode)
                        {
                            // A date already marked 2 stays 2; a differing direction on a known
                            // date turns it into 2. Example: a buy then a sell on one date gives
                            // 0, then 2.
                            if (entrustDatas.ContainsKey(item.EntrustDate))
                            {
                                int key = entrustDatas[item.EntrustDate];
                                if (key != 2)
                                {
                                    // Any direction text other than "买入" counts as a sell.
                                    if ((item.EntrustBS == "买入" ? 0 : 1) != key)
                                    {
                                        entrustDatas[item.EntrustDate] = 2;

                                    }
                                }
                            }
                            else
                            {
                                // The first trade seen on a date sets its marker.
                                entrustDatas.Add(item.EntrustDate, item.EntrustBS == "买入" ? 0 : 1);
                            }
                        }
                    }
                    // The window is created once and owned by the main window.
                    if (ZALBELIXStockQuoteKChartView == null)
                    {
                        ZALBELIXStockQuoteKChartView = new ZALBELIXStockQuoteKChartView(o.StockCode, entrustDatas, o.EntrustDate)
                        {
                            Owner = QUABERIX.Core.QuaberixContext.MainWidow
                        };
                        ZALBELIXStockQuoteKChartView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        ZALBELIXStockQuoteKChartView.Show(); ;
                    }
                    else
                    {
                        // Reuses the open window: loads the new stock, markers and focus date.
                        ZALBELIXStockQuoteKChartView.InitStockQuoteKChart(o.StockCode, entrustDatas, o.EntrustDate);
                        // Restores a minimized window before showing and activating it.
                        if (ZALBELIXStockQuoteKChartView.WindowState == System.Windows.WindowState.Minimized)
                        {
                            ZALBELIXStockQuoteKChartView.WindowState = System.Windows.WindowState.Normal;
                        }
                        ZALBELIXStockQuoteKChartView.Show();
                        ZALBELIXStockQuoteKChartView.Activate();
                    }
                });
            }
        }

        /// <summary>
        /// 查看命令
        /// </summary>
        public System.Windows.Input.ICommand ViewCommand
        {
            // Opens detail for a parameter row; DetailsParams chooses the target.
            get
            {
                return new DelegateCommand<ShowParamsDataV2>((o) =>
                {
                    // The "公共策略" row opens the common strategy detail plugin, passing the backtest
                    // id, or an empty string when there is none.
                    if (o.DetailsParams == "公共策略")
                    {
                        IPlugin plugin = IoC.Get<IPlugin>("ZALBELIXCommonStrategyDetailView");
                        string strTemp = "";
                        if (!string.IsNullOrEmpty(BackTestID))
                        {
                            strTemp = BackTestID;
                        }
                        plugin.UpdateParam(new string[] { "", strTemp });
                        WindowManager.ShowDialog(plugin);
                        return;
                    }

                    // Other rows carry comma-separated factor ids; only the first id becomes
                    // StrategyID, while the full string goes in the last array slot.
                    string[] strTemps = o.DetailsParams.Split(',');
                    if (strTemps.Length == 0)
                    {
                        return;
                    }
                    // The factor view is opened read-only in effect: renaming and adding are
                    // turned off.
                    var view = IoC.Get<ZALBELIXCustomFactorViewModel>("ZALBELIXCustomFactorViewModel");
                    view.IsEnableReName = false;
                    view.IsAdd = false;
                    view.StrategyID = strTemps[0];
                    view.StrategyName = "";
                    if (!string.IsNullOrEmpty(BackTestID))
                    {
                        // When attached, the array starts with "公共策略" and carries BackTestID in
                        // its fifth slot.
                        string[] param = { "公共策略", "回测查看策略", strTemps[0], "", BackTestID, o.DetailsParams };
                        view.UpdateParam(param);
                        WindowManager.ShowDialog(view);
                    }
                    else
                    {
                        // For a new backtest it starts with "策略市场" and the fifth slot is empty.
                        string[] param = { "策略市场", "回测查看策略", strTemps[0], "", "", o.DetailsParams };
                        view.UpdateParam(param);
                        WindowManager.ShowDialog(view);
                    }
                });
            }
        }
        #endregion
        #region 私有方法

        /// <summary>
        /// 开启定时器刷新回测
        /// </summary>
        /// <param name="outTime"></param>
        private void HandleOutTime(int outTime = 10000)
        {
            // Arms one shot after outTime milliseconds: 10000 by default, 0 fires at once, -1
            // stops. It does nothing while the timer is null.
            m_refreshTimer?.Change(outTime, Timeout.Infinite);
        }

        /// <summary>
        /// 查询超时
        /// </summary>
        /// <param name="state"></param>
        private void OnTimer(object state)
        {
            // Another query holds IsIdle, so this tick retries after 3 seconds instead of running
            // in parallel.
            if (!IsIdle)
            {
                HandleOutTime(3000);
                return;
            }
            IsIdle = false;
            // Algorithm logs are pulled on every tick, before the detail query.
            LogInfo();//查询日志
            // Incremental query: each successful reply returns a new offset, so the next tick asks
            // only for rows after it.
            QuantizationApiResult<TemplateBackTestDetailInfo> result = QuantizationStatic.GetApi().TemplateBackTestDetailQuery(BackTestID, curLogOffset);
            // ErrorNo 0 with a result means the run is still producing data.
            if (result.ErrorNo == 0 && result.Result != null)//回测中
            {
                BackTestPrompt = "正在获取回测数据";
                curLogOffset = result.Result.offset;
                if (result.Result.factor_info_list != null)
                {
                    foreach (var item in result.Result.factor_info_list)
                    {
                        BackTestData temp = new BackTestData();
                        // Returns are converted to double for the chart rows.
                        temp.BenchmarkReturn = (double)item.benchmark_period_return;//基准收益率
                        // The publish time becomes an eight-digit integer in yyyyMMdd form.
                        temp.PublishDate = int.Parse(item.publish_time.ToString("yyyyMMdd"));//发布时间
                        temp.StragegyReturn = (double)item.algorithm_period_return;//策略收益率
                        // Excess return is strategy minus benchmark, e.g. 0.05 - 0.03 = 0.02.
                        temp.ExcessReturn = temp.StragegyReturn - temp.BenchmarkReturn;//超额收益率
                        temp.DayIncome = (double)item.pnl;//日收益
                        // Sums business_amount per direction; with no transaction list the sum is
                        // 0.
                        temp.BuyAmount = item.transactions?.Where(o => o.business_direction == "买入").Sum(o => o.business_amount) ?? 0;//日买入额
                        temp.SellAmount = item.transactions?.Where(o => o.business_direction == "卖出").Sum(o => o.business_amount) ?? 0;//日卖出额
                        // Buffered for the chart and published later by PublishChart.
                        m_DateTestResult.Add(temp);
                        // A day header row is added only on days with trades, and its title
                        // carries that day's trade count.
                        if (item.transactions != null && item.transactions.Count() > 0)
                        {
                            BackTestEntrust.Add(new BackTestEntrustData()
                            {
                                EntrustTitle = item.publish_time.ToString("yyyyMMdd") + "成交" + item.transactions.Count() + "次",
                                Operation = false
                            });
                        }
                        // Sells for the day are listed before buys; the two loops walk the same
                        // list with opposite filters.
                        if (item.transactions != null)
                        foreach (var o in item.transactions)
                        {
                            if (o.business_direction != "买入")
                            {
                                // A time of exactly midnight shows "-", which is what the time
                                // part of a daily bar looks like. Balance is price times amount
                                // with three decimals: 10.5 × 200 gives "2100.000".
                                BackTestEntrust.Add(new BackTestEntrustData()
                                {
                                    EntrustDate = o.create_time.ToString("yyyyMMdd"),
                                    EntrustTime = o.create_time.TimeOfDay == TimeSpan.FromHours(0) ? "-" : o.create_time.ToString("MM-dd HH:mm"),
                                    StockCode = o.stock_code,
                                    EntrustBS = "卖出",
                                    BusinessPrice = o.business_price.ToString("0.000"),
                                    BusinessAmount = o.business_amount.ToString(),
                                    BusinessBalance = (o.business_price * o.business_amount).ToString("0.000"),
                                    EntrustFee = o.commission.ToString("0.000"),
                                    Operation = true,
                                });
                            }
                        }
                        if (item.transactions != null)
                        foreach (var o in item.transactions)
                        {
                            if (o.business_direction == "买入")
                            {
                                BackTestEntrust.Add(new BackTestEntrustData()
                                {
                                    EntrustDate = o.create_time.ToString("yyyyMMdd"),
                                    EntrustTime = o.create_time.TimeOfDay == TimeSpan.FromHours(0) ? "-" : o.create_time.ToString("MM-dd HH:mm"),
                                    StockCode = o.stock_code,
                                    EntrustBS = "买入",
                                    BusinessPrice = o.business_price.ToString("0.000"),
                                    BusinessAmount = o.business_amount.ToString(),
                                    BusinessBalance = (o.business_price * o.business_amount).ToString("0.000"),
                                    EntrustFee = o.commission.ToString("0.000"),
                                    Operation = true,
                                });
                            }
                        }
                        // Running totals over the day's positions, used for the total row.
                        decimal MarketValue = 0;
                        decimal AccumulatedEarning = 0;
                        // A position header is added every day, even with no positions.
                        BackTestPosition.Add(new BackTestPositionData()
                        {
                            PositionTitle = (item.publish_time.ToString("yyyyMMdd")) + "持仓" + item.positions.Count() + "次"
                        });
                        foreach (var o in item.positions)
                        {
                            BackTestPosition.Add(new BackTestPositionData()
                            {
                                PositionTime = item.publish_time.TimeOfDay == TimeSpan.FromHours(0) ? "-" : item.publish_time.ToString("MM-dd HH:mm"),
                                StockCode = o.stock_code,
                                LastPrice = o.last_price.ToString(),
                                PositionAmount = o.hold_amount.ToString(),
                                OpenAvgPrice = o.cost_basis.ToString(),
                                MarketValue = (o.last_price * o.hold_amount).ToString("0.000"),
                                AccumulatedEarning = ((o.last_price - o.cost_basis) * o.hold_amount).ToString("0.000"),
                            });
                            // Example: last 12, cost 10, held 100 adds 1200 to market value and
                            // 200 to earning.
                            MarketValue += o.last_price * o.hold_amount;
                            AccumulatedEarning += (o.last_price - o.cost_basis) * o.hold_amount;

                        }

                        // Cash row: ending cash is shown in the MarketValue column.
                        BackTestPosition.Add(new BackTestPositionData()
                        {
                            PositionTime = "-",
                            MarketValue = item.ending_cash.ToString("0.000"),
                        });
                        // Total assets are positions plus cash, e.g. 1200 + 5000 = 6200.
                        MarketValue += item.ending_cash;
                        BackTestPosition.Add(new BackTestPositionData()
                        {
                            MarketValue = "总资产:" + MarketValue.ToString("0.000"),
                            AccumulatedEarning = "总盈亏:" + AccumulatedEarning.ToString("0.000"),
                        });
                    }
                    // The cache is replaced only by a non-empty batch, so the completion branch
                    // reads the newest rows received.
                    if (result.Result.factor_info_list.Any())
                    {
                        m_BacktestDetailInfoList = result.Result.factor_info_list;
                    }
                }
                // Polls again after 100 ms while data is still flowing.
                HandleOutTime(100);
            }
            else if (result.ErrorNo == 1)//回测结束
            {
                // ErrorNo 1 means the run has finished: polling stops and the results are shown.
                BackTestState = isFromGetAll ? "回测完成" : "开始回测";
                BackTestPrompt = "回测完成";
                HandleOutTime(-1);
                if (m_BacktestDetailInfoList != null)
                {
                    // The last cached row holds the cumulative statistics for the whole run.
                    var t = m_BacktestDetailInfoList.Last();
                    //更新统计数据
                    StragegyReturn = t.algorithm_period_return;//策略收益率
                    AnnualizedReturn = t.annualized_return;
                    BenchmarkReturn = t.benchmark_period_return;
                    Alpha = t.alpha;
                    Beta = t.beta;
                    Sharpe = t.sharpe;
                    Sortino = t.sortino;
                    TradeNumber = t.number_of_transactions;
                    MaxDrawdown = t.max_drawdown;
                    // Runs after every entrust row has been loaded, since it scans
                    // BackTestEntrust.
                    CalWinData();
                }
                // Sends all day rows buffered during the run to the chart.
                PublishChart();//绑定K线图
                IsButtonVisible = true;
            }
            else if (result.ErrorNo == 2)//回测中断
            {
                // ErrorNo 2 means the run was interrupted; the chart gets what was buffered so
                // far.
                BackTestPrompt = result.ErrorInfo;
                PublishChart();//绑定K线图
                // If an error log (type "1") exists, polling stops and the run is treated as
                // ended; otherwise polling goes on every 10 seconds.
                if (QueryBackLog())
                {
                    BackTestState = isFromGetAll ? "回测完成" : "开始回测";
                    BackTestPrompt = "回测完成";
                    HandleOutTime(-1);
                }
                else
                {
                    HandleOutTime();
                }

            }
            else if (result.ErrorNo == 3)//参数不足
            {
                // ErrorNo 3 shows the server's text and keeps polling at the default interval.
                BackTestPrompt = result.ErrorInfo;
                PublishChart();//绑定K线图
                HandleOutTime();
            }
            else
            {
                // Any other code keeps the earlier prompt when no error text comes back, and keeps
                // polling.
                if (!string.IsNullOrEmpty(result.ErrorInfo))
                {
                    BackTestPrompt = result.ErrorInfo;
                }
                PublishChart();//绑定K线图
                HandleOutTime();
            }
            // Released at the end of every branch so the next tick or a LoadMoreCommand click can
            // run.
            IsIdle = true;
        }
        /// <summary>
        /// 生成参数显示 
        /// </summary>
        private void DealWithParam()
        {
            // A new backtest shows the local BackTestParamsInfo; an attached one loads its
            // parameters from the server.
            if (!isFromGetAll)
            {
                // The time window is shown only when both times are present.
                if (!string.IsNullOrEmpty(BackTestParamsInfo.BuyTime) && !string.IsNullOrEmpty(BackTestParamsInfo.SellTime))
                {
                    ShowParams.Add(new ShowParamsDataV2("买入时间" + BackTestParamsInfo.BuyTime + "-卖出时间" + BackTestParamsInfo.SellTime));
                }
                // The price range row appears when either bound is above the sentinel.
                if (BackTestParamsInfo.BuyPriceLow > UNLIMITEDPRICE || BackTestParamsInfo.BuyPriceHigh > UNLIMITEDPRICE)
                {
                    ShowParams.Add(new ShowParamsDataV2("基于触发时刻的买入价格区间:" + BackTestParamsInfo.BuyPriceLow + "%" + "——" + BackTestParamsInfo.BuyPriceHigh + "%"));
                }
                if (BackTestParamsInfo.ProfitPrice > UNLIMITEDPRICE)
                {
                    // Take-profit row: trigger percentage / position percentage.
                    ShowParams.Add(new ShowParamsDataV2(" " + BackTestParamsInfo.ProfitPrice + "%" + "/" + BackTestParamsInfo.ProfitPosition + "%"));
                }
                if (BackTestParamsInfo.LossPrice > UNLIMITEDPRICE)
                {
                    // Stop-loss row in the same percentage / percentage form.
                    ShowParams.Add(new ShowParamsDataV2(" " + BackTestParamsInfo.LossPrice + "%" + "/" + BackTestParamsInfo.LossPosition + "%"));
                }
                if (BackTestParamsInfo.BasicFund > UNLIMITEDPRICE)
                {
                    ShowParams.Add(new ShowParamsDataV2("交易基础资金:" + BackTestParamsInfo.BasicFund + "元"));
                }
                if (BackTestParamsInfo.SinglePrecent > UNLIMITEDPRICE)
                {
                    ShowParams.Add(new ShowParamsDataV2("单只股票占用：" + BackTestParamsInfo.SinglePrecent + "%的资金"));
                }
                if (BackTestParamsInfo.SingleFund > UNLIMITEDPRICE)
                {
                    ShowParams.Add(new ShowParamsDataV2("单只股票占用额：" + BackTestParamsInfo.SingleFund + "元"));
                }
                if (BackTestParamsInfo.HoldNumber > UNLIMITEDPRICE)
                {
                    ShowParams.Add(new ShowParamsDataV2("每日持仓股数不超：" + BackTestParamsInfo.HoldNumber));
                }
                // The flags count as on only when exactly 1.
                if (BackTestParamsInfo.CheckAutoPurchase == 1)
                {
                    ShowParams.Add(new ShowParamsDataV2("开启新股申购：是"));
                }
                if (BackTestParamsInfo.CheckAutoRepo == 1)
                {
                    ShowParams.Add(new ShowParamsDataV2("开启逆回购：是"));
                }

                // Always added; its DetailsParams "公共策略" routes ViewCommand to the common strategy
                // detail.
                ShowParams.Add(new ShowParamsDataV2("自定义策略", true, "公共策略"));
                if (!string.IsNullOrEmpty(BackTestParamsInfo.StrategyIds))
                {
                    // The factor row carries the raw comma-separated ids so ViewCommand can open
                    // the first one.
                    ShowParams.Add(new ShowParamsDataV2("自定义因子：" + BackTestParamsInfo.StrategyIds, true, BackTestParamsInfo.StrategyIds));
                }
            }
            else
            {
                // Both server queries run on a worker thread so OnOpened returns without waiting,
                // and rows appear as replies arrive.
                Task.Run(() =>
                {
                    List<KeyValuePair<string, string>> postParam = new List<KeyValuePair<string, string>>() {
                    new KeyValuePair<string, string>("BackTestID",BackTestID)
                };
                    // This asks for the saved trade parameters of BackTestID under the
                    // "zalbelix_bs_strategy" template key. These are the same keys that
                    // CreatBackTest sends.
                    var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery("0", "公共策略", "zalbelix_bs_strategy", postParam);
                    // Nothing is added when the query fails or returns no parameter block.
                    if (result.ErrorNo == 0 && result.Result != null && result.Result.zalbelix_bs_params != null)
                    {
                        var data = result.Result.zalbelix_bs_params;
                        if (!string.IsNullOrEmpty(data.buy_time) && !string.IsNullOrEmpty(data.sell_time))
                        {
                            ShowParams.Add(new ShowParamsDataV2("买入时间" + data.buy_time + "-卖出时间" + data.sell_time));
                        }
                        if (data.buy_refer_ratio_low > UNLIMITEDPRICE || data.buy_refer_ratio_high > UNLIMITEDPRICE)
                        {
                            ShowParams.Add(new ShowParamsDataV2("基于触发时刻的买入价格区间:" + data.buy_refer_ratio_low + "%" + "——" + data.buy_refer_ratio_high + "%"));
                        }
                        if (data.profit_refer_ratio > UNLIMITEDPRICE)
                        {
                            ShowParams.Add(new ShowParamsDataV2(" " + data.profit_refer_ratio + "%" + "/" + data.profit_trade_ratio + "%"));
                        }
                        if (data.loss_refer_ratio > UNLIMITEDPRICE)
                        {
                            ShowParams.Add(new ShowParamsDataV2(" " + data.loss_refer_ratio + "%" + "/" + data.loss_trade_ratio + "%"));
                        }
                        if (data.capital_of_transaction > UNLIMITEDPRICE)
                        {
                            ShowParams.Add(new ShowParamsDataV2("交易基础资金:" + data.capital_of_transaction + "元"));
                        }
                        if (data.capital_use_ratio > UNLIMITEDPRICE)
                        {
                            ShowParams.Add(new ShowParamsDataV2("单只股票占用：" + data.capital_use_ratio + "%的资金"));
                        }
                        if (data.capital_of_per_share > UNLIMITEDPRICE)
                        {
                            ShowParams.Add(new ShowParamsDataV2("单只股票占用额：" + data.capital_of_per_share + "元"));
                        }
                        if (data.max_position > UNLIMITEDPRICE)
                        {
                            ShowParams.Add(new ShowParamsDataV2("每日持仓股数不超：" + data.max_position));
                        }
                        // Same rule as the local flags: only 1 means on.
                        if (data.IPO_flag == 1)
                        {
                            ShowParams.Add(new ShowParamsDataV2("开启新股申购：是"));
                        }
                        if (data.RR_flag == 1)
                        {
                            ShowParams.Add(new ShowParamsDataV2("开启逆回购：是"));
                        }
                        // Here the "自定义策略" row is added only when the parameter query succeeded.
                        ShowParams.Add(new ShowParamsDataV2("自定义策略", true, "公共策略"));
                    }

                    List<KeyValuePair<string, string>> postParam1 = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("BackTestID",BackTestID)
                };
                    // A second query lists the factor models used by the backtest.
                    var result1 = QuantizationStatic.GetApi().TradeTemplateParamsQuery("0", "公共策略", "zalbelix_factor_params", postParam1);
                    if (result1.ErrorNo == 0 && result1.Result != null && result1.Result.zalbelix_factor_params != null)
                    {
                        // Both strings end up as the same comma-joined model list: models A and B
                        // give "A,B" for the text and for DetailsParams.
                        var v1 = ""; var v2 = "";
                        foreach (var item in result1.Result.zalbelix_factor_params)
                        {
                            if (v1 == "")
                            {
                                v1 = item.model;
                            }
                            else
                            {
                                v1 = v1 + "," + item.model;
                            }
                            if (v2 == "")
                            {
                                v2 = item.model;
                            }
                            else
                            {
                                v2 = v2 + "," + item.model;
                            }
                        }
                        // The factor row is skipped when the list is empty.
                        if (v1 != "")
                        {
                            ShowParams.Add(new ShowParamsDataV2("自定义因子：" + v1, true, v2));
                        }
                    }

                });



            }

        }
        /// <summary>
        /// 创建回测
        /// </summary>
        private void CreatBackTest()
        {
            //构建形參
            IList<KeyValuePair<string, string>> templateParams = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("zalbelix_bs_strategy","公共策略"),
                new KeyValuePair<string, string>("buy_refer_ratio_low",BackTestParamsInfo.BuyPriceLow.ToString()),
                new KeyValuePair<string, string>("buy_refer_ratio_high",BackTestParamsInfo.BuyPriceHigh.ToString()),
                new KeyValuePair<string, string>("profit_refer_ratio",BackTestParamsInfo.ProfitPrice.ToString()),
                new KeyValuePair<string, string>("loss_refer_ratio",BackTestParamsInfo.LossPrice.ToString()),
                new KeyValuePair<string, string>("profit_trade_ratio",BackTestParamsInfo.ProfitPosition.ToString()),
                new KeyValuePair<string, string>("loss_trade_ratio",BackTestParamsInfo.LossPosition.ToString()),
                new KeyValuePair<string, string>("capital_of_transaction",BackTestParamsInfo.BasicFund.ToString()),    //资金
                new KeyValuePair<string, string>("capital_use_ratio",BackTestParamsInfo.SinglePrecent.ToString()),
                new KeyValuePair<string, string>("capital_of_per_share",BackTestParamsInfo.SingleFund.ToString()),
                new KeyValuePair<string, string>("max_position",BackTestParamsInfo.HoldNumber.ToString()),          //持仓数量
                new KeyValuePair<string, string>("IPO_flag",BackTestParamsInfo.CheckAutoPurchase.ToString()),
                new KeyValuePair<string, string>("RR_flag",BackTestParamsInfo.CheckAutoRepo.ToString()),
                new KeyValuePair<string, string>("custom_factors",BackTestParamsInfo.StrategyIds),              //内层配置
                new KeyValuePair<string, string>("buy_time",BackTestParamsInfo.BuyTime),
                new KeyValuePair<string, string>("sell_time",BackTestParamsInfo.SellTime),
                new KeyValuePair<string, string>("user","InitPrototype")
        };

            {
                //创建策略包
                var mResultModelCreatModelPack = QuantizationStatic.GetApi().TradeTemplateParamsAdd("0", Guids.TRADE_STRATEGY_CHECK_PARAMS, templateParams);
                // Five calls in a chain: add the parameter pack, save it as a strategy, query that
                // strategy, create the template backtest, and build the backtest. Each failure
                // resets the state to "开始回测" and names the failed step; earlier steps are not
                // undone here.
                if (mResultModelCreatModelPack.ErrorNo == 0)
                {
                    //保存为策略并获取
                    var mResultModelCreatModel = QuantizationStatic.GetApi().TradeTemplateStrategyAdd("0");
                    // The chain goes on only with a non-empty strategy_id.
                    if (mResultModelCreatModel.ErrorNo == 0 && mResultModelCreatModel.Result != null && !string.IsNullOrEmpty(mResultModelCreatModel.Result.strategy_id))
                    {
                        //查询策略
                        var mqueryTmpStytegyResult = QuantizationStatic.GetApi().TemplateStrategyInfoQuery(mResultModelCreatModel.Result.strategy_id);
                        if (mqueryTmpStytegyResult.ErrorNo == 0 && mqueryTmpStytegyResult .Result != null&&!string.IsNullOrEmpty(mqueryTmpStytegyResult.Result.backtest_id))
                        {
                            // This id comes from the strategy query; the id that is polled later
                            // is the one the build call returns.
                            string backTestid = mqueryTmpStytegyResult.Result.backtest_id;
                            var res = QuantizationStatic.GetApi().TemplateBackTestParamsInfoCreate("0", backTestid);
                            if (res.ErrorNo == 0)// 创建模板回测回测模板
                            {
                                //创建回测
                                var mResultModelBuild = QuantizationStatic.GetApi().TemplateBackTestBuild(
                                    "0",
                                    backTestid,
                                    CurBackTestFrequency,
                                    StartDate.ToString("yyyyMMdd"),
                                    EndDate.ToString("yyyyMMdd"),
                                    BackTestFund.ToString(),
                                    mqueryTmpStytegyResult.Result.content,
                                    mResultModelCreatModel.Result.strategy_id);

                                // Success requires ErrorNo 0; the returned backtest_id then
                                // replaces BackTestID.
                                if (mResultModelBuild.ErrorNo == 0)
                                {
                                    // Clears the previous run's rows, statistics and offsets
                                    // before the new id is set and polling starts.
                                    ClearData();
                                    BackTestID = mResultModelBuild.Result.backtest_id;
                                    BackTestState = "回测中";
                                    // The first poll fires at once.
                                    HandleOutTime(0);
                                }
                                else
                                {
                                    BackTestState = "开始回测";
                                    BackTestPrompt = "";
                                    MessageBox.Error("创建模板回测失败：" + mResultModelBuild.ErrorInfo, "提示");
                                }
                            }
                            else
                            {
                                BackTestState = "开始回测";
                                BackTestPrompt = "";
                                MessageBox.Error("保存模板失败：" + res.ErrorInfo, "提示");
                            }
                        }
                        else
                        {
                            BackTestState = "开始回测";
                            BackTestPrompt = "";
                            MessageBox.Error("查询模板策略失败：" + mqueryTmpStytegyResult.ErrorInfo, "提示");
                        }
                    }
                    else
                    {
                        BackTestState = "开始回测";
                        BackTestPrompt = "";
                        MessageBox.Error("模板保存成策略失败：" + mResultModelCreatModel.ErrorInfo, "提示");
                    }
                }
                else
                {
                    BackTestState = "开始回测";
                    BackTestPrompt = "";
                    MessageBox.Error("创建参数包操作失败：" + mResultModelCreatModelPack.ErrorInfo, "提示");
                }
            }
        }

        /// <summary>
        /// 清理数据
        /// </summary>
        private void ClearData()
        {
            // Offsets go back to "0" so the new run is read from its start.
            curLogOffset = "0";
            backLogOffset = "0";
            StragegyReturn = 0;
            AnnualizedReturn = 0;
            BenchmarkReturn = 0;
            Alpha = 0;
            Beta = 0;
            Sharpe = 0;
            Sortino = 0;
            TradeNumber = 0;
            MaxDrawdown = 0;
            WinNumber = 0;
            LoseNumber = 0;
            WinRate = 0;
            BackTestEntrust.Clear();
            BackTestPosition.Clear();
            // Empties the chart and its buffer.
            PublishChart(true);
            // A "HISTORY" log message with no content goes to the log subscribers for GroupId 168.
            ZALBELIXBackTestLogMessage backLog = new ZALBELIXBackTestLogMessage()
            {
                LogType = "HISTORY",
                GroupId = 168
            };
            
            EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(backLog);
            // Dropped so completion statistics never come from the previous run.
            m_BacktestDetailInfoList = null;
        }

        /// <summary>
        /// 查询算法日志
        /// </summary>
        private void LogInfo()
        {
            // Log type "0" from backLogOffset; the offset moves forward only when content comes
            // back. Called from the timer thread and published there directly.
            var result = QuantizationStatic.GetApi().GetStrategyBacktestLog("0", BackTestID, backLogOffset);
            if (result.ErrorNo == 0 && !string.IsNullOrEmpty(result.Result.log_content))
            {
                backLogOffset = result.Result.offset;
                ZALBELIXBackTestLogMessage message = new ZALBELIXBackTestLogMessage()
                {
                    LogType = "0",
                    LogContent = result.Result.log_content,
                    GroupId = 168
                };
                EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(message);
            }
        }

        /// <summary>
        /// 查询算法回测日志
        /// </summary>
        private bool QueryBackLog()
        {
            // Reads the whole type "1" log from offset "0" on each call and returns whether it has
            // content; OnTimer uses that to decide whether an interrupted run has ended.
            var result = QuantizationStatic.GetApi().GetStrategyBacktestLog("1", BackTestID, "0");
            if (result.ErrorNo == 0 && !string.IsNullOrEmpty(result.Result.log_content))
            {
                // The publish is sent to the UI thread, while the result is returned at once.
                Execute.OnUIThread(() =>
                {
                    ZALBELIXBackTestLogMessage message = new ZALBELIXBackTestLogMessage()
                    {
                        LogType = "1",
                        LogContent = result.Result.log_content,
                        GroupId = 168
                    };
                    EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(message);
                });
                return true;
            }
            return false;
        }

        /// <summary>
        /// 计算胜率
        /// </summary>
        private void CalWinData()
        {
            // Counts win and loss rounds per stock from the entrust rows, in list order.
            int win = 0;
            int lose = 0;
            decimal winRate = 0;
            if (BackTestEntrust != null)
            {
                // Header rows have no stock code and are skipped below.
                List<string> stocks = BackTestEntrust.Select(t => t.StockCode).Distinct().ToList();
                decimal buyTemp = 0;
                decimal sellTemp = 0;
                foreach (var stock in stocks)
                {
                    if (string.IsNullOrEmpty(stock))
                    {
                        continue;
                    }
                    var temp = BackTestEntrust.Where(i => i.StockCode == stock);
                    foreach (var item in temp)
                    {
                        // A buy that follows sells closes the previous round: it is scored and the
                        // sums reset, then the buy starts a new round. Example: buy, sell, buy,
                        // sell gives two rounds.
                        if (item.EntrustBS == "买入")
                        {
                            if (sellTemp != 0)
                            {
                                // A round counts as a loss when buyTemp + sellTemp is greater than
                                // zero, otherwise as a win.
                                if (buyTemp + sellTemp > 0)
                                {
                                    lose++;
                                }
                                else
                                {
                                    win++;
                                }
                                buyTemp = 0;
                                sellTemp = 0;
                            }
                            // BusinessBalance is the "0.000" string built in OnTimer, parsed back
                            // to a decimal.
                            buyTemp = buyTemp + decimal.Parse(item.BusinessBalance);
                        }
                        else
                        {
                            sellTemp = sellTemp + decimal.Parse(item.BusinessBalance);
                        }
                    }

                    // Scores an open round at the end of each stock only if it had a sell; buys
                    // alone are not counted.
                    if (sellTemp != 0)
                    {
                        if (buyTemp + sellTemp > 0)
                        {
                            lose++;
                        }
                        else
                        {
                            win++;
                        }
                    }
                    // Sums reset so the next stock starts clean.
                    buyTemp = 0;
                    sellTemp = 0;
                }

            }
            // Guards against dividing by zero when no round closed; with no rounds the rate stays
            // 0.
            if (win > 0 || lose > 0)
            {
                winRate = (decimal)win / (win + lose);//计算胜率
            }
            WinNumber = win;
            LoseNumber = lose;
            WinRate = winRate;

        }
        /// <summary>
        /// 发布绑定ipae界面数据
        /// </summary>
        private void PublishChart(bool isClear = false)
        {
            // With isClear, subscribers first get a null chart and the buffer is emptied.
            if (isClear)
            {
                ZALBELIXBacktestChartMessage messageClear = new ZALBELIXBacktestChartMessage()
                {
                    ChartObject = null,
                    GroupId = 168
                };
               EventAggregator.GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Publish(messageClear);
                m_DateTestResult.Clear();
            }
            // Buffered day rows are sent as one message, then the buffer is cleared so later calls
            // send only new rows.
            if (m_DateTestResult.Count > 0)
            {
                ZALBELIXBacktestChartMessage message = new ZALBELIXBacktestChartMessage()
                {
                    ChartObject = m_DateTestResult,
                    GroupId = 168
                };
              EventAggregator.GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Publish(message);
                m_DateTestResult.Clear();
            }
        }
        #endregion
    }
}
