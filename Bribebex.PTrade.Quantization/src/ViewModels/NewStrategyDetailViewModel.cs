/*
 * Drives a strategy backtest screen. It either launches a new backtest from BackTestParamsInfo
 * through a chain of dependent API requests, or follows an existing run when BackTestID is already
 * set on opening. Progress is read by a one-shot System.Threading.Timer whose callback pages
 * through detail results and log text using stored offsets. Each poll appends rows to the entrust
 * and position collections and buffers chart points until ShowChartMessage publishes them as
 * event-aggregator messages tagged with one group id. When the server reports the run finished,
 * the summary statistics come from the last cached detail page, and the win and loss counts are
 * derived from the entrust rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using QUABERIX.Core;
using QUABERIX.Common.Models;

using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.Views;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 策略详情
    /// </summary>
    public class NewStrategyDetailViewModel : Plugin
    {
        #region 私有成员变量

        // 消息分组
        private const int CintMessageGroupId = 168;
        
        // 等待定时器
        private Timer _TimerWaitBackTest;

        // 回测详情结果翻页指针
        private string _BackTestOffset = MyConfig.CstrTempString;

        // 回测日志指针
        private string _backTestLogOffset = MyConfig.CstrTempString;

        // 回测详情缓存，用于支持加载更多功能
        private List<BackTestDetailInfo> _BackTestDetailCacheList = null;

        // 用于临时缓存每次获取到的分页子项
        private List<BackTestData> _BackTestTempCacheList;

        // K线频道
        private ZALBELIXStockQuoteKChartView _modelZALBELIX;

        /// <summary>
        /// 主策略回测由模板回测发起
        /// </summary>
        private bool _IsStrategyBacktest = false;

        private static readonly decimal negativeConstant = -999999;

        #endregion

        #region 构造函数与消息订阅事件

        /// <summary>
        /// 构造函数
        /// </summary>
        public NewStrategyDetailViewModel() : base()
        {
            // Both offsets start at the same marker value that ClearUIData writes back. The detail
            // and log queries always send whatever offset is stored, so a fresh view asks from
            // that marker.
            _BackTestOffset = MyConfig.CstrTempString;

            _backTestLogOffset = MyConfig.CstrTempString;

            // The entrust and position collections are created once here. Afterwards the code in
            // this class only clears and appends to them, so bindings keep seeing the same
            // instances.
            BackTestParamsInfo = new BackTestParams();

            BackTestEntrust = new ObservableCollection<BackTestEntrustData>();

            BackTestPosition = new ObservableCollection<BackTestPositionData>();

            // The chart buffer must exist before the timer callback adds points and before
            // OnClosed calls ShowChartMessage(true), which clears it without a null check.
            _BackTestTempCacheList = new List<BackTestData>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 导航到这个视图时触发
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();

            // A frequency already chosen is kept across reopenings. Otherwise the first combo
            // entry, whose value is "1d", becomes the default.
            if (string.IsNullOrEmpty(CurBackTestFrequency))
            {
                CurBackTestFrequency = ComboxBackTestFrequency[0].Value;
            }

            // The timer is created disarmed, with both due time and period set to
            // Timeout.Infinite, so it never repeats by itself. Every poll is scheduled explicitly
            // through DelayTimerWaitBackTest. OnClosed disposes the timer and nulls it, so
            // reopening the view builds a new one here.
            if (null == _TimerWaitBackTest)
            {
                _TimerWaitBackTest = new Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            }

            IsButtonVisible = false;
            // A BackTestID present at opening means an existing run is being followed. The view
            // marks itself as a strategy backtest, shows the executing state and schedules a poll
            // with zero due time, so the first callback fires at once.
            if (false == string.IsNullOrEmpty(BackTestID))
            {
                // _IsStrategyBacktest decides the state the view falls back to after a run ends,
                // fails or is terminated. A followed run falls back to CstrBackTestExecuteEnd; a
                // run started from this form falls back to CstrBackTestStarted.
                _IsStrategyBacktest = true;
                BackTestState = MyConfig.CstrBackTestExecuting;

                DelayTimerWaitBackTest(0);
            }
            else
            {
                // Without an ID the view prepares a fresh form. The fund defaults to 1,000,000,
                // the end date to the day before today and the start date to one calendar month
                // before that end date.
                BackTestName = MyText.CstrStrategyBackTest;
                BackTestState = MyConfig.CstrBackTestStarted;
                BackTestFund = 1000000;
                this.EndDate = DateTime.Today.AddDays(-1);
                this.StartDate = EndDate.AddMonths(-1);
            }
        }

        /// <summary>
        /// 离开这个视图时触发
        /// </summary>
        public override void OnClosed()
        {
            // Disposing and nulling the timer turns every later DelayTimerWaitBackTest call into a
            // no-op through its null-conditional Change. A callback still running, or a terminate
            // task finishing after close, therefore cannot re-arm polling.
            _TimerWaitBackTest?.Dispose();
            _TimerWaitBackTest = null;

            // A forced clear publishes a chart message without a chart object and drops any
            // buffered points, so the next opening starts without old chart data.
            ShowChartMessage(true);

            QuantizationStatic.ZALBELIXBackTestId = null;
            
            base.OnClosed();
        }

        #endregion



        #region 回测相关属性与函数

        public bool IsShowStrategyBacktest
        {
            get
            {
                return GetValue(() => IsShowStrategyBacktest);
            }
            set
            {
                SetValue(() => IsShowStrategyBacktest, value);
            }
        }

        public bool IsShowStrategyPosition
        {
            get
            {
                return GetValue(() => IsShowStrategyPosition);
            }
            set
            {
                SetValue(() => IsShowStrategyPosition, value);
            }
        }

        public bool IsShowStrategyAdjustFlag
        {
            get
            {
                return GetValue(() => IsShowStrategyAdjustFlag);
            }
            set
            {
                SetValue(() => IsShowStrategyAdjustFlag, value);
            }
        }

        /// <summary>
        /// 回测频率列表
        /// </summary>
        public List<ComboxKeyValue> ComboxBackTestFrequency
        {
            get
            {
                // A new list is built on every read, so callers cannot alter the options through
                // this property. OnOpened relies on the day option being at index 0, and the Value
                // strings are the frequency text StartBackTest sends with the build request.
                return new List<ComboxKeyValue> {
                    new ComboxKeyValue{ Key = MyText.CstrBackTestCombox_Day, Value = "1d" },
                    new ComboxKeyValue{ Key = MyText.CstrBackTestCombox_Minute, Value = "1m" }
                };
            }
        }

        /// <summary>
        /// 当前回测频率
        /// </summary>
        public string CurBackTestFrequency
        {
            // OnOpened fills this with a ComboxBackTestFrequency value when it is empty.
            // StartBackTest passes it unchanged to the build request.
            get
            {
                return GetValue(() => CurBackTestFrequency);
            }
            set
            {
                SetValue(() => CurBackTestFrequency, value);
            }
        }

        /// <summary>
        /// 回测名称
        /// </summary>
        public string BackTestName
        {
            get
            {
                return GetValue(() => BackTestName);
            }
            set
            {
                SetValue(() => BackTestName, value);
            }
        }

        /// <summary>
        /// 回测资金
        /// </summary>
        public decimal BackTestFund
        {
            get
            {
                return GetValue(() => BackTestFund);
            }
            set
            {
                SetValue(() => BackTestFund, value);
            }
        }

        /// <summary>
        /// 回测开始日期
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return GetValue(() => StartDate);
            }
            set
            {
                SetValue(() => StartDate, value);
            }
        }

        /// <summary>
        /// 回测结束日期
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return GetValue(() => EndDate);
            }
            set
            {
                SetValue(() => EndDate, value);
            }
        }

        /// <summary>
        /// 回测状态
        /// </summary>
        public string BackTestState
        {
            // Holds one of the MyConfig backtest state constants. OnBackTestCommand treats
            // CstrBackTestExecuting as "terminate on click" and every other value as "start on
            // click".
            get
            {
                return GetValue(() => BackTestState);
            }
            set
            {
                SetValue(() => BackTestState, value);
            }
        }

        /// <summary>
        /// 回测提示
        /// </summary>
        public string BackTestPrompt
        {
            get
            {
                return GetValue(() => BackTestPrompt);
            }
            set
            {
                SetValue(() => BackTestPrompt, value);
            }
        }

        /// <summary>
        /// 回测参数
        /// </summary>
        public BackTestParams BackTestParamsInfo
        {
            get
            {
                return GetValue(() => BackTestParamsInfo);
            }
            set
            {
                SetValue(() => BackTestParamsInfo, value);
            }
        }

        /// <summary>
        /// 回测ID
        /// </summary>
        public string BackTestID
        {
            // The caller sets this before opening in order to follow an existing run, or
            // StartBackTest sets it from the build response. Every detail, log and terminate
            // request in this class sends it.
            get
            {
                return GetValue(() => BackTestID);
            }
            set
            {
                SetValue(() => BackTestID, value);
            }
        }

        /// <summary>
        /// 回测按钮是否可见
        /// </summary>
        public bool IsButtonVisible
        {
            // The button is hidden when the view opens or a run starts. It is set visible again
            // only when a poll returns error number 1.
            get
            {
                return GetValue(() => IsButtonVisible);
            }
            set
            {
                SetValue(() => IsButtonVisible, value);
            }
        }

        /// <summary>
        /// 回测回报
        /// </summary>
        public decimal StragegyReturn
        {
            // StragegyReturn, AnnualizedReturn, BenchmarkReturn, Alpha, Beta, Sharpe, Sortino,
            // TradeNumber and MaxDrawdown are copied from the last cached detail item when a run
            // finishes. ClearUIData zeroes them before a new run.
            get
            {
                return GetValue(() => StragegyReturn);
            }
            set
            {
                SetValue(() => StragegyReturn, value);
            }
        }

        /// <summary>
        /// 年化回报
        /// </summary>
        public decimal AnnualizedReturn
        {
            get
            {
                return GetValue(() => AnnualizedReturn);
            }
            set
            {
                SetValue(() => AnnualizedReturn, value);
            }
        }

        /// <summary>
        /// 基准收益
        /// </summary>
        public decimal BenchmarkReturn
        {
            get
            {
                return GetValue(() => BenchmarkReturn);
            }
            set
            {
                SetValue(() => BenchmarkReturn, value);
            }
        }

        /// <summary>
        /// Alpha值(统计指标)
        /// </summary>
        public decimal Alpha
        {
            get
            {
                return GetValue(() => Alpha);
            }
            set
            {
                SetValue(() => Alpha, value);
            }
        }

        /// <summary>
        /// Beta值(统计指标)
        /// </summary>
        public decimal Beta
        {
            get
            {
                return GetValue(() => Beta);
            }
            set
            {
                SetValue(() => Beta, value);
            }
        }

        /// <summary>
        /// 夏普比率
        /// </summary>
        public decimal Sharpe
        {
            get
            {
                return GetValue(() => Sharpe);
            }
            set
            {
                SetValue(() => Sharpe, value);
            }
        }

        /// <summary>
        /// 索提诺比率
        /// </summary>
        public decimal Sortino
        {
            get
            {
                return GetValue(() => Sortino);
            }
            set
            {
                SetValue(() => Sortino, value);
            }
        }

        /// <summary>
        /// 交易次数
        /// </summary>
        public int TradeNumber
        {
            get
            {
                return GetValue(() => TradeNumber);
            }
            set
            {
                SetValue(() => TradeNumber, value);
            }
        }

        /// <summary>
        /// 盈利次数
        /// </summary>
        public int WinNumber
        {
            // WinNumber, LoseNumber and WinRate are computed locally by CalculateBackTestRate from
            // the entrust rows rather than taken from the server response.
            get
            {
                return GetValue(() => WinNumber);
            }
            set
            {
                SetValue(() => WinNumber, value);
            }
        }

        /// <summary>
        /// 亏损次数
        /// </summary>
        public int LoseNumber
        {
            get
            {
                return GetValue(() => LoseNumber);
            }
            set
            {
                SetValue(() => LoseNumber, value);
            }
        }

        /// <summary>
        /// 胜率
        /// </summary>
        public decimal WinRate
        {
            get
            {
                return GetValue(() => WinRate);
            }
            set
            {
                SetValue(() => WinRate, value);
            }
        }

        /// <summary>
        /// 最大回撤比率(统计指标)
        /// </summary>
        public decimal MaxDrawdown
        {
            get
            {
                return GetValue(() => MaxDrawdown);
            }
            set
            {
                SetValue(() => MaxDrawdown, value);
            }
        }

        /// <summary>
        /// 实际委托
        /// </summary>
        public ObservableCollection<BackTestEntrustData> BackTestEntrust
        {
            // Holds interleaved rows. Each day with transactions contributes a header row
            // (Operation false), then its sell rows, then its buy rows (Operation true).
            // OnClickedKChart and CalculateBackTestRate both read these rows back.
            get
            {
                return GetValue(() => BackTestEntrust);
            }
            set
            {
                SetValue(() => BackTestEntrust, value);
            }
        }
        
        /// <summary>
        /// 每日持仓
        /// </summary>
        public ObservableCollection<BackTestPositionData> BackTestPosition
        {
            // For each detail item this holds a title row, one row per holding, a cash row and a
            // totals row, appended by TimerCallback and cleared by ClearUIData.
            get
            {
                return GetValue(() => BackTestPosition);
            }
            set
            {
                SetValue(() => BackTestPosition, value);
            }
        }

        #region 数据绑定函数

        /// <summary>
        /// Each read returns a new DelegateCommand bound to OnBackTestCommand. The same button both
        /// starts and terminates a run, depending on BackTestState.
        /// </summary>
        public ICommand BackTestCommand
        {
            get { return new DelegateCommand(OnBackTestCommand); }
        }

        #endregion

        #region 回测相关私有辅助函数

        /// <summary>
        /// 按钮执行函数
        /// </summary>
        private void OnBackTestCommand()
        {
            // While a run is executing, a click terminates it. The state switches to
            // CstrBackTestExecuteEnd and the prompt to a terminating message at once. The old
            // prompt is saved first so that a failed terminate can restore it.
            if (BackTestState == MyConfig.CstrBackTestExecuting)
            {
                BackTestState = MyConfig.CstrBackTestExecuteEnd;

                var strTemp = BackTestPrompt;
                BackTestPrompt = MyText.CstrBackTestTerminating;

                // The terminate request runs on a pool thread. On failure an error box shows the
                // server text, and the executing state and saved prompt return. On success the
                // state falls back according to _IsStrategyBacktest, the prompt is cleared and
                // polling stops with due time -1 (Timeout.Infinite).
                Task.Run(() => {
                    var iRet = QuantizationStatic.GetApi().TemplateBackTestTerminate(BackTestID);
                    if (0 != iRet.ErrorNo)
                    {
                        Bribebex.WPF.Core.MessageBox.Error(MyText.CstrBackTestTerminate + iRet.ErrorInfo, MyText.CstrTempInfo);

                        BackTestState = MyConfig.CstrBackTestExecuting;
                        BackTestPrompt = strTemp;
                    }
                    else
                    {
                        BackTestState = _IsStrategyBacktest ? MyConfig.CstrBackTestExecuteEnd : MyConfig.CstrBackTestStarted;
                        BackTestPrompt = MyConfig.CstrTempString;

                        DelayTimerWaitBackTest(-1);
                    }
                });
            }
            else
            {
                // Any other state starts a new run. The button is hidden and the state is held at
                // CstrBackTestExecuteEnd while StartBackTest works through its requests on a pool
                // thread. StartBackTest switches to executing only after the build succeeds, and
                // each failing step resets the state to CstrBackTestStarted.
                IsButtonVisible = false;

                BackTestState = MyConfig.CstrBackTestExecuteEnd;
                BackTestPrompt = MyText.CstrBackTestRunning;

                Task.Run(() => StartBackTest());
            }
        }
        #endregion

        #region 图表详情-日志

        /// <summary>
        /// 绑定加载更多-日志
        /// </summary>
        public ICommand LoadMoreCommand
        {
            get { return new DelegateCommand(OnLoadMoreCommand); }
        }

        /// <summary>
        /// 处理加载更多-日志
        /// </summary>
        private void OnLoadMoreCommand()
        {
            // Uses the same busy check as TimerCallback, so a click made while a poll holds the
            // flag does nothing. IsIdle is set back at the end on both the success and the failure
            // path.
            if (TryEnterBusy())
            {

                var resultBackTestLog = QuantizationStatic.GetApi().GetStrategyBacktestLog(MyConfig.CstrTempString, BackTestID, _backTestLogOffset);
                // Only a successful response with non-empty log text advances _backTestLogOffset
                // and publishes the text, so the next request continues from the new offset. An
                // empty or failed response keeps the offset and shows an info box instead.
                if (0 == resultBackTestLog.ErrorNo && !string.IsNullOrEmpty(resultBackTestLog.Result.log_content))
                {
                    _backTestLogOffset = resultBackTestLog.Result.offset;

                    EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(
                        new ZALBELIXBackTestLogMessage { LogType = MyConfig.CstrTempString, LogContent = resultBackTestLog.Result.log_content, GroupId = CintMessageGroupId }
                    );
                }
                else
                {
                    Bribebex.WPF.Core.MessageBox.Info(MyText.CstrBackTestGetLogFail, MyText.CstrTempInfo);
                }

                IsIdle = true;
            }
        }
        #endregion

        #region 图表详情-图表

        /// <summary>
        /// 绑定 K线图
        /// </summary>
        public DelegateCommand<BackTestEntrustData> KChartCommand
        {
            get { return new DelegateCommand<BackTestEntrustData>(OnClickedKChart); }
        }

        /// <summary>
        /// 处理 K线图
        /// </summary>
        private void OnClickedKChart(BackTestEntrustData itemData)
        {
            // Builds a per-date marker map for the clicked stock from all entrust rows: 0 when a
            // date has only buys, 1 when it has only rows of the other side, and 2 once both
            // appear. For example, a buy then a sell on one date first stores 0; the sell's 1
            // differs, so the entry becomes 2, and later rows for that date leave 2 unchanged.
            Dictionary<string, int> KLineCache = new Dictionary<string, int>();
            foreach (var item in BackTestEntrust)
            {
                if (itemData.StockCode == item.StockCode)
                {
                    if (KLineCache.ContainsKey(item.EntrustDate))
                    {
                        int iValue = KLineCache[item.EntrustDate];
                        if (iValue != 2)
                        {
                            if ((item.EntrustBS == MyText.CstrBuying ? 0 : 1) != iValue)
                            {
                                KLineCache[item.EntrustDate] = 2;
                            }
                        }
                    }
                    else
                    {
                        KLineCache.Add(item.EntrustDate, item.EntrustBS == MyText.CstrBuying ? 0 : 1);
                    }
                }
            }

            // One chart window is kept per view model. The first click creates it with the main
            // window as owner and centres it on screen. Later clicks reinitialise it with the new
            // stock and markers, restore it if minimised, and bring it to the front.
            if (_modelZALBELIX == null)
            {
                _modelZALBELIX = new ZALBELIXStockQuoteKChartView(itemData.StockCode, KLineCache, itemData.EntrustDate)
                {
                    Owner = QuaberixContext.MainWidow
                };
                _modelZALBELIX.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                _modelZALBELIX.Show();
            }
            else
            {
                _modelZALBELIX.InitStockQuoteKChart(itemData.StockCode, KLineCache, itemData.EntrustDate);
                if (_modelZALBELIX.WindowState == System.Windows.WindowState.Minimized)
                {
                    _modelZALBELIX.WindowState = System.Windows.WindowState.Normal;
                }
                _modelZALBELIX.Show();
                _modelZALBELIX.Activate();
            }
        }
        #endregion

        #region 参数管理
        /// <summary>
        /// 绑定回测参数
        /// </summary>
        public ICommand ViewCommand
        {
            get { return new DelegateCommand<ShowParamsDataV2>(OnViewCommand); }
        }

        /// <summary>
        /// 处理回测参数
        /// </summary>
        /// <param name="itemData"></param>
        private void OnViewCommand(ShowParamsDataV2 itemData)
        {
            // The preset marker opens the shared parameter-management plugin, selecting BackTestID
            // when one is set. Any other DetailsParams value is treated as comma-separated text
            // whose first element becomes the StrategyID of the custom factor dialog.
            if (itemData.DetailsParams == MyConfig.CstrParamPreset)
            {
                var modelCommonParameterManagement = IoC.Get<IPlugin>(MyText.CstrCommonParamManagement);

                string strSelParamID = MyConfig.CstrTempString;
                if (!string.IsNullOrEmpty(BackTestID))
                {
                    strSelParamID = BackTestID;
                }

                modelCommonParameterManagement.UpdateParam(new string[] { MyConfig.CstrTempString, strSelParamID });

                this.WindowManager.ShowDialog(modelCommonParameterManagement);
            }
            else
            {
                // For text of the form id,x,y, str[0] is id; for text without commas it is the
                // whole string.
                string[] str = itemData.DetailsParams.Split(',');

                if (str.Length == 0)
                {
                    return;
                }

                // The dialog opens with renaming disabled and in edit rather than add mode. With a
                // BackTestID it loads as a preset tied to that backtest; without one it loads as a
                // customised set with no backtest id. The full DetailsParams text is the last
                // argument in both cases.
                var modelZALBELIXCustomFactor = IoC.Get<ZALBELIXCustomFactorViewModel>(QuantizationStatic.ParameterManagementUpdateString);
                modelZALBELIXCustomFactor.IsEnableReName = false;
                modelZALBELIXCustomFactor.IsAdd = false;
                modelZALBELIXCustomFactor.StrategyID = str[0];
                modelZALBELIXCustomFactor.StrategyName = MyConfig.CstrTempString;
                if (!string.IsNullOrEmpty(BackTestID))
                {
                    modelZALBELIXCustomFactor.UpdateParam(new string[] {
                    MyConfig.CstrParamPreset,
                        MyConfig.CstrParamVersion,
                        str[0],
                        MyConfig.CstrTempString,
                        BackTestID,
                        itemData.DetailsParams
                    });

                    this.WindowManager.ShowDialog(modelZALBELIXCustomFactor);
                }
                else
                {
                    modelZALBELIXCustomFactor.UpdateParam(  new string[] {
                    MyConfig.CstrParamCustomize,
                        MyConfig.CstrParamVersion,
                        str[0],
                        MyConfig.CstrTempString,
                        MyConfig.CstrTempString,
                        itemData.DetailsParams
                    });

                    this.WindowManager.ShowDialog(modelZALBELIXCustomFactor);
                }
            }
        }
        #endregion

        #region 回测相关私有函数

        /// <summary>
        /// 延时查询回测情况
        /// </summary>
        /// <param name="dueTime"></param>
        private void DelayTimerWaitBackTest(int dueTime = 10000) 
        {
            // Re-arms the one-shot timer. The period is always Timeout.Infinite, so each call
            // schedules at most one callback. A due time of 0 fires at once, -1 stops polling, 100
            // ms chains data pages, and the default of 10000 ms is the slow poll.
            _TimerWaitBackTest?.Change(dueTime, Timeout.Infinite);
        }

        /// <summary>
        /// 等待定时器回调函数
        /// </summary>
        /// <param name="state"></param>
        private void TimerCallback(object state)
        {
            // System.Threading.Timer calls back on a thread-pool thread, so a callback can start
            // while a log "load more" request or an earlier callback still holds IsIdle. In that
            // case the poll is simply moved 3 seconds later instead of running twice at once.
            // 设置一个状态，避免重复
            if (!TryEnterBusy())
            {
                // 正在处理
                DelayTimerWaitBackTest(3000);
                return;
            }

            // 先取日志
            GettingBackTestLogInfo();

            // 再取回测结果
            var resultBackTestDetail = QuantizationStatic.GetApi().TemplateBackTestDetailQueryNew(BackTestID, _BackTestOffset);

            // Error number 0 with a result is a data page. The prompt changes to the gathering
            // message, and the returned offset is stored for the next page. Each item then becomes
            // one chart point plus entrust and position rows. The next poll follows after only 100
            // ms, so pages are pulled back to back while data keeps coming.
            if (0 == resultBackTestDetail.ErrorNo && null != resultBackTestDetail.Result)
            {
                BackTestPrompt = MyText.CstrGatherResult;
                _BackTestOffset = resultBackTestDetail.Result.offset;
                if (null != resultBackTestDetail.Result.factor_info_list)
                {
                    foreach (var backTestDetailData in resultBackTestDetail.Result.factor_info_list)
                    {
                        // 上层数据
                        BackTestData TempItemData = new BackTestData();
                        // Returns are cast from decimal to double for the chart point. PublishDate
                        // is the date formatted as yyyyMMdd and parsed into an eight-digit integer
                        // that orders like the date. ExcessReturn is strategy minus benchmark
                        // return, for example 0.12 - 0.05 = 0.07.
                        TempItemData.BenchmarkReturn = (double)backTestDetailData.benchmark_period_return;
                        TempItemData.PublishDate    = int.Parse(backTestDetailData.publish_time.ToString("yyyyMMdd"));
                        TempItemData.StragegyReturn = (double)backTestDetailData.algorithm_period_return;
                        TempItemData.ExcessReturn   = TempItemData.StragegyReturn - TempItemData.BenchmarkReturn;
                        TempItemData.DayIncome      = (double)backTestDetailData.pnl;
                        // Buy and sell amounts sum business_amount over the transactions whose
                        // direction matches the buy or sell key. A direction matching neither key
                        // counts in neither sum, and a null transaction list yields 0 through ??
                        // 0.
                        TempItemData.BuyAmount      = backTestDetailData.transactions?.Where(o => o.business_direction == MyConfig.CstrBuyKey).Sum(o => o.business_amount) ?? 0;
                        TempItemData.SellAmount     = backTestDetailData.transactions?.Where(o => o.business_direction == MyConfig.CstrSellKey).Sum(o => o.business_amount) ?? 0;
                        _BackTestTempCacheList.Add(TempItemData);

                        // 明细数据
                        // --- 委托
                        if (null != backTestDetailData.transactions && backTestDetailData.transactions.Count() > 0)
                        {
                            // A day with at least one transaction gets a header row whose title
                            // joins the date and the transaction count. The header has no stock
                            // code or side, and CalculateBackTestRate skips rows with an empty
                            // stock code.
                            BackTestEntrust.Add(new BackTestEntrustData
                            {
                                EntrustTitle = 
                                    backTestDetailData.publish_time.ToString(MyText.CstrDateFormat) + MyText.CstrTransaction + backTestDetailData.transactions.Count() + MyText.CstrTransactionAfix,
                                Operation = false
                            });
                        }
                        // Transactions are added in two passes: every non-buy first, labelled as
                        // selling, then every buy. Within one day all sell rows therefore precede
                        // all buy rows, whatever order the server used, and CalculateBackTestRate
                        // walks them in that order.
                        if (null != backTestDetailData.transactions)
                        foreach (var item in backTestDetailData.transactions)
                        {
                            if (item.business_direction != MyConfig.CstrBuyKey)
                            {
                                BackTestEntrust.Add(new BackTestEntrustData
                                {
                                    EntrustDate = item.create_time.ToString(MyText.CstrDateFormat),
                                    EntrustTime = item.create_time.TimeOfDay == TimeSpan.FromHours(0) ? MyText.CstrMorningAfternoon : item.create_time.ToString(MyText.CstrDayFormat),
                                    StockCode = item.stock_code,
                                    EntrustBS = MyText.CstrSelling,
                                    BusinessPrice = item.business_price.ToString(MyText.CstrPriceFormat),
                                    BusinessAmount = item.business_amount.ToString(),
                                    BusinessBalance = (item.business_price * item.business_amount).ToString(MyText.CstrPriceFormat),
                                    EntrustFee = item.commission.ToString(MyText.CstrPriceFormat),
                                    Operation = true
                                });
                            }
                        }
                        if (null != backTestDetailData.transactions)
                        foreach (var item in backTestDetailData.transactions)
                        {
                            if (item.business_direction == MyConfig.CstrBuyKey)
                            {
                                BackTestEntrust.Add(new BackTestEntrustData
                                {
                                    EntrustDate = item.create_time.ToString(MyText.CstrDateFormat),
                                    EntrustTime = item.create_time.TimeOfDay == TimeSpan.FromHours(0) ? MyText.CstrMorningAfternoon : item.create_time.ToString(MyText.CstrDayFormat),
                                    StockCode = item.stock_code,
                                    EntrustBS = MyText.CstrBuying,
                                    BusinessPrice = item.business_price.ToString(MyText.CstrPriceFormat),
                                    BusinessAmount = item.business_amount.ToString(),
                                    BusinessBalance = (item.business_price * item.business_amount).ToString(MyText.CstrPriceFormat),
                                    EntrustFee = item.commission.ToString(MyText.CstrPriceFormat),
                                    Operation = true
                                });
                            }
                        }
                        // --- 持仓
                        var total_position = decimal.Zero;
                        var total_earning  = decimal.Zero;
                        // Each holding's market value is last_price × hold_amount, and its earning
                        // is (last_price - cost_basis) × hold_amount. The totals row adds cash to
                        // the market values but not to the earnings. Example: 100 shares at 10
                        // with cost 8, 200 shares at 5 with cost 5, and 500 cash give a total of
                        // 2,500 and an earning of 200.
                        BackTestPosition.Add(new BackTestPositionData {
                                PositionTitle = backTestDetailData.publish_time.ToString(MyText.CstrDateFormat) + MyText.CstrTransaction + backTestDetailData.positions.Count() + MyText.CstrPositionAfix
                        });
                        foreach (var item in backTestDetailData.positions)
                        {
                            BackTestPosition.Add(new BackTestPositionData
                            {
                                PositionTime = backTestDetailData.publish_time.TimeOfDay == TimeSpan.FromHours(0) ? MyText.CstrMorningAfternoon : backTestDetailData.publish_time.ToString(MyText.CstrDayFormat),
                                StockCode = item.stock_code,
                                LastPrice = item.last_price.ToString(),
                                PositionAmount = item.hold_amount.ToString(),
                                OpenAvgPrice = item.cost_basis.ToString(),
                                MarketValue = (item.last_price * item.hold_amount).ToString(MyText.CstrPriceFormat),
                                AccumulatedEarning = ((item.last_price - item.cost_basis) * item.hold_amount).ToString(MyText.CstrPriceFormat),
                            });
                            total_position += item.last_price * item.hold_amount;
                            total_earning += (item.last_price - item.cost_basis) * item.hold_amount;
                        }
                        BackTestPosition.Add(new BackTestPositionData
                        {
                            PositionTime = MyText.CstrCashPosition,
                            MarketValue   = backTestDetailData.ending_cash.ToString(MyText.CstrPriceFormat),
                        });
                        total_position += backTestDetailData.ending_cash;
                        BackTestPosition.Add(new BackTestPositionData
                        {
                            MarketValue         = MyText.CstrTotalPosition    + total_position.ToString(MyText.CstrPriceFormat),
                            AccumulatedEarning  = MyText.CstrTotalPosition + total_earning.ToString(MyText.CstrPriceFormat),
                        });
                    }

                    // The cached list is replaced only by a non-empty page. When the end is
                    // reported, the last item of the last non-empty page therefore supplies the
                    // summary statistics.
                    if (resultBackTestDetail.Result.factor_info_list.Count > 0)
                    {
                        _BackTestDetailCacheList = resultBackTestDetail.Result.factor_info_list;
                    }
                }

                // 延时再次查询回测结果以实现实时动态查询
                DelayTimerWaitBackTest(100);
            }
            else if (1 == resultBackTestDetail.ErrorNo)
            {
                // 回测结束
                BackTestState = _IsStrategyBacktest ? MyConfig.CstrBackTestExecuteEnd : MyConfig.CstrBackTestStarted;
                // Error number 1 ends the run: polling stops, summary fields are copied from the
                // last cached item, the win and loss counts are derived, buffered chart points are
                // published and the button reappears. If no page was ever cached, the summary
                // fields keep whatever values they already held.
                BackTestPrompt = MyText.CstrBackTestQuery;

                DelayTimerWaitBackTest(-1);              

                // 取最后一次查询得到的数据
                if (null != _BackTestDetailCacheList && _BackTestDetailCacheList.Count > 0)
                {
                    var lastBackTestParam = _BackTestDetailCacheList.Last();
                    StragegyReturn = lastBackTestParam.algorithm_period_return;                    
                    AnnualizedReturn = lastBackTestParam.annualized_return;
                    BenchmarkReturn = lastBackTestParam.benchmark_period_return;
                    Alpha = lastBackTestParam.alpha;
                    Beta = lastBackTestParam.beta;
                    Sharpe = lastBackTestParam.sharpe;
                    Sortino = lastBackTestParam.sortino;
                    TradeNumber = lastBackTestParam.number_of_transactions;
                    MaxDrawdown = lastBackTestParam.max_drawdown;

                    CalculateBackTestRate();
                }

                // 展示
                ShowChartMessage();

                IsButtonVisible = true;
            }
            else if (2 == resultBackTestDetail.ErrorNo)
            {
                // Error number 2 shows the server text and publishes buffered points, then fetches
                // the log through GettingStrategyBacktestLog. Non-empty log text stops polling
                // with the failed prompt; otherwise the next poll follows after the default 10
                // seconds.
                BackTestPrompt = resultBackTestDetail.ErrorInfo;

                ShowChartMessage();

                if (true == GettingStrategyBacktestLog())
                {
                    BackTestState = _IsStrategyBacktest ? MyConfig.CstrBackTestExecuteEnd : MyConfig.CstrBackTestStarted;
                    BackTestPrompt = MyText.CstrBackTestFail;

                    DelayTimerWaitBackTest(-1);
                }
                else
                {
                    DelayTimerWaitBackTest();
                }
            }
            else if (3 == resultBackTestDetail.ErrorNo)
            {
                // Error number 3 shows the server text, publishes buffered points and keeps
                // polling at the slow default interval.
                BackTestPrompt = resultBackTestDetail.ErrorInfo;

                ShowChartMessage();

                // 低频轮询
                DelayTimerWaitBackTest();
            }
            else
            {
                // 提示异常
                if (false == string.IsNullOrEmpty(resultBackTestDetail.ErrorInfo))
                {
                    // This branch also catches error number 0 with a null result. The prompt
                    // changes only when error text is present, so a blank error keeps the previous
                    // prompt.
                    BackTestPrompt = resultBackTestDetail.ErrorInfo;
                }

                ShowChartMessage();

                // 低频轮询
                DelayTimerWaitBackTest();
            }

            // 干完活释放标识
            IsIdle = true;
        }

        /// <summary>
        /// 清空界面数据
        /// </summary>
        private void ClearUIData()
        {
            // 清空请求的翻页标记
            _BackTestOffset = MyConfig.CstrTempString;
            // Resetting both offsets makes the first queries of the new run start from the marker
            // again. StartBackTest calls this after the build succeeds and before BackTestID
            // changes, so the first poll uses clean offsets.
            _backTestLogOffset = MyConfig.CstrTempString;

            // 清空界面数据
            StragegyReturn    = new decimal(0);
            AnnualizedReturn  = new decimal(0);
            BenchmarkReturn   = new decimal(0);
            Alpha             = new decimal(0);
            Beta              = new decimal(0);
            Sharpe            = new decimal(0);
            Sortino           = new decimal(0);
            TradeNumber       = 0;
            MaxDrawdown       = new decimal(0);
            WinNumber         = 0;
            LoseNumber        = 0;
            WinRate           = new decimal(0);

            // K线图清空
            BackTestEntrust.Clear();

            // 持仓图清空
            BackTestPosition.Clear();

            // 统计图-图表-清空
            ShowChartMessage(true);

            // 日志清空
            EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(
                new ZALBELIXBackTestLogMessage { LogType = MyConfig.CstrTempString, GroupId = CintMessageGroupId }
            );

            // 清空缓存
            _BackTestDetailCacheList = null;
        }

        /// <summary>
        /// 取日志信息
        /// </summary>
        private void GettingBackTestLogInfo()
        {
            // Incremental log read done at the start of every poll. It asks from
            // _backTestLogOffset and advances the offset only when text comes back, so an empty
            // response repeats the same request next time. It publishes from the calling thread.
            var resultBackTestLog = QuantizationStatic.GetApi().GetStrategyBacktestLog(MyConfig.CstrTempString, BackTestID, _backTestLogOffset);
            if (0 == resultBackTestLog.ErrorNo && !string.IsNullOrEmpty(resultBackTestLog.Result.log_content))
            {
                _backTestLogOffset = resultBackTestLog.Result.offset;

                EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(
                    new ZALBELIXBackTestLogMessage { LogType = MyConfig.CstrTempString, LogContent = resultBackTestLog.Result.log_content, GroupId = CintMessageGroupId }
                );
            }
        }

        /// <summary>
        /// 获取回测日志
        /// </summary>
        /// <returns></returns>
        private bool GettingStrategyBacktestLog() 
        {
            // Reads the log with the started type and the same starting marker that ClearUIData
            // stores, and leaves _backTestLogOffset untouched. The result only tells TimerCallback
            // whether any text exists. Publishing goes through Execute.OnUIThread.
            var result = QuantizationStatic.GetApi().GetStrategyBacktestLog(MyConfig.CstrBackTestStarted, BackTestID, MyConfig.CstrTempString);
            if (0 == result.ErrorNo && !string.IsNullOrEmpty(result.Result.log_content))
            {
                Execute.OnUIThread(() => {
                    EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Publish(
                        new ZALBELIXBackTestLogMessage { LogType = MyConfig.CstrBackTestStarted, LogContent = result.Result.log_content, GroupId = CintMessageGroupId }
                    );
                });
                return true;
            }
            return false;
        }

        /// <summary>
        /// 处理胜率统计
        /// </summary>
        private void CalculateBackTestRate()
        {
            // Counts rounds per stock from the entrust rows in collection order. Buy balances add
            // to dprofit and all others to dLose. A buy arriving after any other row closes the
            // current round, as does the end of that stock's rows. A closed round with dprofit +
            // dLose above zero counts in iLose, otherwise in iWin. Example: buy 1000, sell 1200,
            // buy 500 closes one round at 2200 > 0. A stock with only buys closes no round.
            int iWin = 0;
            int iLose = 0;
            decimal dWinRate = decimal.Zero;          // 胜率

            if (null != BackTestEntrust)
            {
                // The distinct codes include the null code of header rows, which the IsNullOrEmpty
                // check skips. Both sums reset after each stock, so nothing carries over from one
                // stock to the next.
                List<string> names = BackTestEntrust.Select(t => t.StockCode).Distinct().ToList();
                decimal dprofit = decimal.Zero;
                decimal dLose = decimal.Zero;
                foreach (string stock in names)
                {
                    if (!string.IsNullOrEmpty(stock))
                    {
                        var data = BackTestEntrust.Where(i => i.StockCode == stock);
                        foreach (var item in data)
                        {
                            if (item.EntrustBS == MyText.CstrBuying)
                            {//买

                                if (dLose != decimal.Zero)
                                {
                                    if ((dprofit + dLose) > decimal.Zero)
                                    {
                                        iLose++;
                                    }
                                    else
                                    {
                                        iWin++;
                                    }
                                    dprofit = decimal.Zero;
                                    dLose = decimal.Zero;
                                }
                                // BusinessBalance is text formatted in TimerCallback;
                                // decimal.Parse reads it back using the current culture.
                                dprofit += decimal.Parse(item.BusinessBalance);

                            }
                            else
                            {//卖
                                dLose += decimal.Parse(item.BusinessBalance);
                            }


                        }
                        if (dLose != decimal.Zero)
                        {
                            if ((dprofit + dLose) > decimal.Zero)
                            {
                                iLose++;
                            }
                            else
                            {
                                iWin++;
                            }
                        }
                        dprofit = decimal.Zero;
                        dLose = decimal.Zero;
                    }
                }
            }

            if (iWin > 0 || iLose > 0)
            {
                // Casting to decimal before dividing keeps the fraction: 3 wins and 1 loss give 3
                // / 4 = 0.75 instead of integer 0. The guard avoids dividing by zero when no round
                // was counted, leaving the rate at 0.
                dWinRate = (decimal)iWin / (iWin + iLose);
            }

            WinNumber = iWin;
            LoseNumber = iLose;
            WinRate = dWinRate;
        }

        /// <summary>
        /// 统一发送图表展示
        /// </summary>
        /// <param name="bForceClear">强制清空</param>
        private void ShowChartMessage(bool bForceClear = false)
        {
            // After a forced clear the buffer is empty, so the second branch publishes nothing in
            // the same call.
            if (bForceClear)
            {
                // 清空
                EventAggregator.GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Publish(
                    new ZALBELIXBacktestChartMessage { ChartObject = null, GroupId = CintMessageGroupId }
                );

                // 清除缓存
                _BackTestTempCacheList.Clear();
            }

            // Otherwise all points buffered since the last publish go out in one message tagged
            // with the group id, and the buffer is cleared afterwards.
            if (_BackTestTempCacheList.Count > 0)
            {
                EventAggregator.GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Publish(
                    new ZALBELIXBacktestChartMessage { ChartObject = _BackTestTempCacheList, GroupId = CintMessageGroupId }
                );

                // 清除缓存
                _BackTestTempCacheList.Clear();
            }
        }

        /// <summary>
        /// Launches a new backtest through five dependent requests: store template parameters,
        /// create a template strategy, query its info for a backtest id, create backtest parameters
        /// for that id, and build the run. Each step runs only after the previous one returned
        /// error number 0. The first failure resets the state to CstrBackTestStarted, clears the
        /// prompt and shows an error prefixed with that step's text.
        /// </summary>
        private void StartBackTest()
        {
            // Every value is sent as a string: numbers use current-culture ToString formatting,
            // booleans become True or False, and is_platform is always "false".
            IList<KeyValuePair<string, string>> listParam = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("type", MyConfig.CstrParamPreset),
                new KeyValuePair<string, string>("buy_price_low", BackTestParamsInfo.BuyPriceLow.ToString()),
                new KeyValuePair<string, string>("buy_price_high", BackTestParamsInfo.BuyPriceHigh.ToString()),
                new KeyValuePair<string, string>("profit_price", BackTestParamsInfo.ProfitPrice.ToString()),
                new KeyValuePair<string, string>("loss_price", BackTestParamsInfo.LossPrice.ToString()),
                new KeyValuePair<string, string>("profit_position", BackTestParamsInfo.ProfitPosition.ToString()),
                new KeyValuePair<string, string>("loss_position", BackTestParamsInfo.LossPosition.ToString()),
                new KeyValuePair<string, string>("basic_fund", BackTestParamsInfo.BasicFund.ToString()),
                new KeyValuePair<string, string>("single_precent", BackTestParamsInfo.SinglePrecent.ToString()),
                new KeyValuePair<string, string>("single_fund", BackTestParamsInfo.SingleFund.ToString()),
                new KeyValuePair<string, string>("hold_number", BackTestParamsInfo.HoldNumber.ToString()),
                new KeyValuePair<string, string>("check_auto_purchase", BackTestParamsInfo.CheckAutoPurchase.ToString()),
                new KeyValuePair<string, string>("check_auto_repo", BackTestParamsInfo.CheckAutoRepo.ToString()),
                new KeyValuePair<string, string>("strategy_ids", BackTestParamsInfo.StrategyIds),
                new KeyValuePair<string, string>("buy_time", BackTestParamsInfo.BuyTime),
                new KeyValuePair<string, string>("sell_time", BackTestParamsInfo.SellTime),
                new KeyValuePair<string, string>("is_platform", "false")
            };

            var result0 = QuantizationStatic.GetApi().TradeTemplateParamsAdd(MyConfig.CstrParamTemplate, MyConfig.CstrTempString, listParam);
            if (0 == result0.ErrorNo)
            {
                //创建交易模板-构建本地交易模板策略回测
                var result1 = QuantizationStatic.GetApi().TradeTemplateStrategyAdd(MyConfig.CstrParamTemplate);
                // Ids flow forward through the chain. The strategy_id from this step feeds the
                // info query and the build, the backtest_id from the info query feeds parameter
                // creation and the build, and the build's own backtest_id becomes BackTestID.
                if (0 == result1.ErrorNo && null != result1.Result && !string.IsNullOrEmpty(result1.Result.strategy_id))
                {
                    //交易模版策略详情
                    var result2 = QuantizationStatic.GetApi().TemplateStrategyInfoQuery(result1.Result.strategy_id);
                    if (0 == result2.ErrorNo && null != result2.Result && !string.IsNullOrEmpty(result2.Result.backtest_id))
                    {
                        // 创建回测参数
                        var result3 = QuantizationStatic.GetApi().TemplateBackTestParamsInfoCreate(MyConfig.CstrParamTemplate, result2.Result.backtest_id);
                        if (0 == result3.ErrorNo)
                        {
                            //创建回测-前端轮询
                            var result = QuantizationStatic.GetApi().TemplateBackTestBuild(MyConfig.CstrParamPreset, result2.Result.backtest_id, CurBackTestFrequency, this.StartDate.ToString(MyText.CstrDateFormat), this.EndDate.ToString(MyText.CstrDateFormat), BackTestFund.ToString(), result2.Result.content, result1.Result.strategy_id);
                            // Only after a successful build is the previous run's data cleared and
                            // the new id stored. The executing state then lets the button
                            // terminate the run, and a zero due time triggers the first poll at
                            // once.
                            if (0 == result.ErrorNo)
                            {
                                // 清空缓存翻页状态指针，开始直接调用
                                ClearUIData();

                                BackTestID = result.Result.backtest_id;
                                BackTestState = MyConfig.CstrBackTestExecuting;

                                // 快速刷新一次回测详情
                                DelayTimerWaitBackTest(0);
                            }
                            else
                            {
                                BackTestState = MyConfig.CstrBackTestStarted;
                                BackTestPrompt = MyConfig.CstrTempString;
                                Bribebex.WPF.Core.MessageBox.Error(MyText.CstrBackTestStart + result.ErrorInfo, MyText.CstrTempInfo);
                            }
                        }
                        else
                        {
                            BackTestState = MyConfig.CstrBackTestStarted;
                            BackTestPrompt = MyConfig.CstrTempString;
                            Bribebex.WPF.Core.MessageBox.Error(MyText.CstrRecordCreate + result3.ErrorInfo, MyText.CstrTempInfo);
                        }
                    }
                    else
                    {
                        BackTestState = MyConfig.CstrBackTestStarted;
                        BackTestPrompt = MyConfig.CstrTempString;
                        Bribebex.WPF.Core.MessageBox.Error(MyText.CstrRecordQuery + result2.ErrorInfo, MyText.CstrTempInfo);
                    }
                }
                else
                {
                    BackTestState = MyConfig.CstrBackTestStarted;
                    BackTestPrompt = MyConfig.CstrTempString;
                    Bribebex.WPF.Core.MessageBox.Error(MyText.CstrTemplateStrategyAdd + result1.ErrorInfo, MyText.CstrTempInfo);
                }
            }
            else
            {
                BackTestState = MyConfig.CstrBackTestStarted;
                BackTestPrompt = MyConfig.CstrTempString;
                Bribebex.WPF.Core.MessageBox.Error(MyText.CstrTemplateParamsAdd + result0.ErrorInfo, MyText.CstrTempInfo);
            }
        }
        #endregion
        #endregion
    }
}
