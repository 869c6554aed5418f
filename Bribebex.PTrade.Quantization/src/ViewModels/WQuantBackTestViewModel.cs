/*
 * Runs a strategy backtest screen. It starts or stops a backtest through the quantization API,
 * then polls that backtest with a one-shot timer. Each downloaded page becomes chart points, order
 * rows and position rows, and when the run ends it becomes summary statistics. BackTestFunction
 * either terminates the running backtest or makes a chain of four API calls that yields
 * BackTestID, and both paths end in SetBackTest, which re-arms or stops the timer.
 * OnTimeBackTestTask pulls the next log page and the next detail page, advances two shared offsets
 * and picks the next delay from the response's ErrorNo. Logs and chart data go out as
 * EventAggregator messages with GroupId 199, and the IsIdle flag keeps the timer callback and
 * LoadMoreFunction from downloading at the same time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.Views;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Plugin supplies OnOpened/OnClosed, IsIdle, EventAggregator and the GetValue/SetValue storage
    /// the properties use. The fields below are touched both by UI commands and by the timer
    /// callback, which System.Threading.Timer runs on a thread-pool thread.
    /// </summary>
    public class WQuantBackTestViewModel:Plugin
    {
        #region 变量

        /// <summary>
        /// Set to true only in OnOpened, when the view opens with a BackTestID already present.
        /// After a stop or a finished run it makes the new BackTestState the key-22938 value
        /// instead of the key-378 value.
        /// </summary>
        private bool FirstBackTest = false;
        /// <summary>
        /// One-shot System.Threading.Timer whose callback is OnTimeBackTestTask. OnOpened creates
        /// it disabled and only SetBackTest arms it, so each tick decides whether another one
        /// follows.
        /// </summary>
        private Timer TBackTest = null;

        /// <summary>
        /// Offset passed to TemplateBackTestDetailQuery. Each successful response replaces it, so
        /// the next query continues after the page already processed, and DataClean resets it.
        /// </summary>
        private string CurGetBackTestDetail = "";
        /// <summary>
        /// Log offset shared by D_FillBackTestDetail and LoadMoreFunction. Whichever one downloads
        /// a non-empty log page advances it, so the same page is not published twice.
        /// </summary>
        private string CurBackTestLogOffset = "";

        /// <summary>
        /// Latest non-empty factor_info_list page. Its last item feeds the summary properties when
        /// a detail query returns ErrorNo 1, and DataClean drops it.
        /// </summary>
        private List<BackTestDetailInfo> BackTestInfo = null;

        /// <summary>
        /// Chart points collected from detail pages. They stay here until RefreshBackTestChart
        /// publishes them and clears the list.
        /// </summary>
        private List<BackTestData> listBackTestData = null;

        /// <summary>
        /// K-line window reused across KChartFunction calls: created on first use and
        /// re-initialised on later calls.
        /// </summary>
        private ZALBELIXStockQuoteKChartView StockKChartView = null;

        private const decimal MinBackTestFund = -999999M;
        #endregion

        #region 构造函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WQuantBackTestViewModel()
        {
            // Both offsets start from the key-788 value, the same value DataClean restores before
            // a new run.
            CurGetBackTestDetail=QuantizationStyleEffect.GetQuantStaticValue(788);
            CurBackTestLogOffset=QuantizationStyleEffect.GetQuantStaticValue(788);
            // The record collections exist from construction on, so DataClean, KChartFunction and
            // CountWinAndLoseRate can work on them before any data arrives.
            BackTestEntrust = new ObservableCollection<BackTestEntrustData>();
            BackTestPosition = new ObservableCollection<BackTestPositionData>();
            listBackTestData = new List<BackTestData>();
        }
        #endregion

        #region 属性

        //回测频率
        public List<ComboxKeyValue> ComboxBackTestFrequency
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Builds a new one-item list on every read. OnOpened takes the Value of item 0 as
                // the default frequency, and that value is later passed to TemplateBackTestBuild.
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue
                    {
                        Key =QuantizationStyleEffect.GetQuantStaticValue(23518)
                    ,Value =QuantizationStyleEffect.GetQuantStaticValue(23526)
                }
            };
            }
        }

        //选择回测频率
        public string CurBackTestFrequency
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => CurBackTestFrequency); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CurBackTestFrequency, value); }
        }

        /// <summary>
        /// Given a default from key 23564 only when OnOpened finds no BackTestID. None of the API
        /// calls in this class take it; the rename call uses key 27760 instead.
        /// </summary>
        public string BackTestName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BackTestName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BackTestName,value); }
        }

        #region 回测参数

        /// <summary>
        /// 回测资金
        /// </summary>
        public decimal BackTestFund
        {
            // Sent to TemplateBackTestBuild as BackTestFund.ToString(). OnOpened sets it to
            // 1000000 for a new backtest.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BackTestFund); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BackTestFund, value); }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate
        {
            // Formatted with the key-5690 format string before it is passed to
            // TemplateBackTestBuild. For a new backtest it defaults to one calendar month before
            // EndDate.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => StartDate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StartDate, value); }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate
        {
            // Defaults to today minus one day when the view opens without a BackTestID.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EndDate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EndDate, value); }
        }
        #endregion

        #region 回测状态
        /// <summary>
        /// 回测状态
        /// </summary>
        public string BackTestState
        {
            // BackTestFunction compares this with the key-788 value: equal means the click stops
            // the running backtest, anything else starts a new one. It holds the key-22938 value
            // while a start or stop request is in flight, and the key-378 or key-22938 value
            // afterwards.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BackTestState); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BackTestState,value); }
        }

        /// <summary>
        /// 回测提示信息
        /// </summary>
        public string BackTestPrompt
        {
            // Status text. The timer callback overwrites it with progress, finish or server error
            // text, and a failed stop restores the text saved before the request.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BackTestPrompt); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BackTestPrompt, value); }
        }

        /// <summary>
        /// 回测ID
        /// </summary>
        public string BackTestID
        {
            // Either set before OnOpened, which then resumes polling, or assigned from
            // TemplateBackTestBuild's result. Every terminate, detail and log request uses it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BackTestID); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BackTestID, value); }
        }


        /// <summary>
        /// 按钮分享加载更多的隐藏
        /// </summary>
        public bool IsButtonVisible
        {
            // Hidden on open and when a new run starts; shown only after the detail query reports
            // ErrorNo 1.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IsButtonVisible); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IsButtonVisible, value); }
        }
        #endregion

        #region 回测结果

        /// <summary>
        /// 策略收益率
        /// </summary>
        public decimal StragegyReturn
        {
            // This and the other result properties are zeroed by DataClean and filled from the
            // last item of BackTestInfo when the detail query returns ErrorNo 1.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => StragegyReturn); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StragegyReturn, value); }
        }

        /// <summary>
        /// 年化收益率
        /// </summary>
        public decimal AnnualizedReturn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => AnnualizedReturn); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => AnnualizedReturn, value); }
        }

        /// <summary>
        /// 基准收益
        /// </summary>
        public decimal BenchmarkReturn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BenchmarkReturn); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BenchmarkReturn, value); }
        }

        /// <summary>
        /// Alpha
        /// </summary>
        public decimal Alpha
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Alpha); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Alpha, value); }
        }

        /// <summary>
        /// Beta
        /// </summary>
        public decimal Beta
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Beta); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Beta, value); }
        }

        /// <summary>
        /// Sharpe
        /// </summary>
        public decimal Sharpe
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Sharpe); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Sharpe, value); }
        }

        /// <summary>
        /// Sortino
        /// </summary>
        public decimal Sortino
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Sortino); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Sortino, value); }
        }
        #endregion

        #region 交易统计

        /// <summary>
        /// 交易笔数
        /// </summary>
        public int TradeNumber
        {
            // Copied from number_of_transactions. Unlike WinNumber and LoseNumber, it is not
            // computed from the entrust rows.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => TradeNumber); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => TradeNumber, value); }
        }

        /// <summary>
        /// 盈利笔数
        /// </summary>
        public int WinNumber
        {
            // WinNumber, LoseNumber and WinRate are computed by CountWinAndLoseRate over the
            // BackTestEntrust rows.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => WinNumber); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => WinNumber, value); }
        }

        /// <summary>
        /// 亏损笔数
        /// </summary>
        public int LoseNumber
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => LoseNumber); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => LoseNumber, value); }
        }

        /// <summary>
        /// 胜率
        /// </summary>
        public decimal WinRate
        {
            // A fraction, not a percentage: 3 wins and 1 loss give 0.75.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => WinRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => WinRate, value); }
        }

        /// <summary>
        /// 最大回撤
        /// </summary>
        public decimal MaxDrawdown
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => MaxDrawdown); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => MaxDrawdown, value); }
        }
        
        #endregion

        #region 回测记录

        /// <summary>
        /// 当日委托
        /// </summary>
        public ObservableCollection<BackTestEntrustData> BackTestEntrust
        {
            // Holds three kinds of rows. Each day gets a header row with Operation false and no
            // StockCode, then its sell rows, then its buy rows, both with Operation true.
            // KChartFunction and CountWinAndLoseRate read it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BackTestEntrust); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BackTestEntrust,value); }
        }

        /// <summary>
        /// 下单记录 
        /// </summary>
        public ObservableCollection<BackTestPositionData> BackTestPosition
        {
            // For each day: a header row, one row per held stock, a cash row and a total row, all
            // appended by OnTimeBackTestTask.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BackTestPosition); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BackTestPosition,value); }
        }
        #endregion

        #endregion

        #region 按钮点击

        /// <summary>
        /// Each read returns a new DelegateCommand. The same BackTestFunction handles both start
        /// and stop, depending on BackTestState.
        /// </summary>
        public ICommand BackTestCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(BackTestFunction);
            }
        }

        public ICommand LoadMoreCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(LoadMoreFunction);
            }
        }

        /// <summary>
        /// The parameter is the clicked entrust row; its StockCode and EntrustDate select the
        /// chart.
        /// </summary>
        public DelegateCommand<BackTestEntrustData> KChartCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<BackTestEntrustData>(KChartFunction);
            }
        }
        #endregion

        #region 方法

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            base.OnOpened();
            //初始默认值
            if (string.IsNullOrEmpty(CurBackTestFrequency))
            {
                // Only filled when no frequency has been chosen yet, so a value kept from an
                // earlier opening survives.
                CurBackTestFrequency = ComboxBackTestFrequency[0].Value;
            }
            if (TBackTest == null)
            {
                // A dueTime and period of -1 create the timer disabled. It is recreated here after
                // OnClosed has disposed and nulled it.
                TBackTest = new Timer(OnTimeBackTestTask, null, -1, -1);
            }
            IsButtonVisible = false;

            // A preset BackTestID means the view opens on an existing backtest. The state becomes
            // the key-788 value, as for a running one, and SetBackTest(0) fires the first poll
            // right away.
            if (!string.IsNullOrEmpty(BackTestID))
            {
                FirstBackTest = true;
                BackTestState=QuantizationStyleEffect.GetQuantStaticValue(788);
                SetBackTest(0);
            }
            else
            {
                // No backtest yet, so the form gets defaults: fund 1000000, EndDate yesterday and
                // StartDate one month before that.
                BackTestName = QuantizationStyleEffect.GetQuantStaticValue(23564);
                BackTestState = QuantizationStyleEffect.GetQuantStaticValue(378);
                BackTestFund = 1000000;
                EndDate = DateTime.Today.AddDays(-1);
                StartDate = EndDate.AddMonths(-1);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosed()
        {
            // Disposing and nulling the timer makes later SetBackTest calls do nothing, through
            // the null-conditional Change.
            TBackTest?.Dispose();
            TBackTest = null;
            // Passing true publishes a null chart object and empties listBackTestData.
            RefreshBackTestChart(true);
            
            // Clears the shared id, then announces the close with a WQuantNoticeMessage carrying
            // the key-23648 text.
            QuantizationStatic.WQuantBackTestId = null;
            WQuantNoticeMessage wQuantNoticeMessage = new WQuantNoticeMessage
            {
                Message = QuantizationStyleEffect.GetQuantStaticValue(23648)
            };
            EventAggregator.GetEvent<PubSubEvent<WQuantNoticeMessage>>().Publish(wQuantNoticeMessage);
            base.OnClosed();
        }

        //回测执行
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BackTestFunction()
        {
            // Equal to the key-788 value means a backtest is running, so this click is a stop
            // request.
            if (BackTestState == QuantizationStyleEffect.GetQuantStaticValue(788))
            {

                // Moving the state away from the key-788 value marks the stop as in flight. The
                // old prompt is kept in strTemp so a failed stop can put it back.
                BackTestState = QuantizationStyleEffect.GetQuantStaticValue(22938);
                string strTemp = BackTestPrompt;
                BackTestPrompt = QuantizationStyleEffect.GetQuantStaticValue(23586);
                // The terminate request runs off the UI thread via Task.Run.
                Task.Run(() =>
                {
                    QuantizationApiResult info = QuantizationStatic.GetApi().TemplateBackTestTerminate(BackTestID);
                    if (info.ErrorNo != 0)
                    {
                        // On failure the running state and the old prompt are restored, so the
                        // user can try to stop again. The timer is not touched, so polling
                        // continues.
                        MessageBox.Error($"{QuantizationStyleEffect.GetQuantStaticValue(71066)}{info.ErrorInfo}",QuantizationStyleEffect.GetQuantStaticValue(16784));
                        BackTestState = QuantizationStyleEffect.GetQuantStaticValue(788);
                        BackTestPrompt = strTemp;
                        return;
                    }
                    // FirstBackTest picks the idle state: the key-22938 value when the view was
                    // opened on an existing backtest, the key-378 value otherwise.
                    BackTestState = FirstBackTest ? QuantizationStyleEffect.GetQuantStaticValue(22938) : QuantizationStyleEffect.GetQuantStaticValue(378);
                    BackTestPrompt = "";

                    // -1 disables the one-shot timer, ending polling for the stopped backtest.
                    SetBackTest(-1);
                }) ;
            }
            else
            {
                // Start path: four API calls in order, each depending on the previous one. Any
                // failure sets the state to the key-378 value, clears the prompt, shows the error
                // and returns. Earlier results and the old BackTestID are left untouched.
                IsButtonVisible = false;
                BackTestState = QuantizationStyleEffect.GetQuantStaticValue(22938);
                BackTestPrompt = QuantizationStyleEffect.GetQuantStaticValue(23608);
                Task.Run(() =>
                {
                    // Yields strategy_id. A non-zero ErrorNo, a null Result or an empty id all
                    // count as failure.
                    QuantizationApiResult<TradeTemplateIdInfo> strategy_info = QuantizationStatic.GetApi().TradeTemplateStrategyAdd(QuantizationStyleEffect.GetQuantStaticValue(27724));
                    if (strategy_info.ErrorNo != 0 || strategy_info.Result == null || string.IsNullOrEmpty(strategy_info.Result.strategy_id))
                    {
                        BackTestState = QuantizationStyleEffect.GetQuantStaticValue(378);
                        BackTestPrompt = "";
                        MessageBox.Error($"{QuantizationStyleEffect.GetQuantStaticValue(24732)}{strategy_info.ErrorInfo}",QuantizationStyleEffect.GetQuantStaticValue(16784));
                        return;
                    }

                    // Looks up the new strategy. Only backtest_id is checked for emptiness, while
                    // content is what goes to TemplateBackTestBuild.
                    QuantizationApiResult<TemplateStrategyInfo> info = QuantizationStatic.GetApi().TemplateStrategyInfoQuery(strategy_info.Result.strategy_id);
                    if (info.ErrorNo != 0 || info.Result == null || string.IsNullOrEmpty(info.Result.backtest_id))
                    {
                        BackTestState = QuantizationStyleEffect.GetQuantStaticValue(378);
                        BackTestPrompt = "";
                        MessageBox.Error($"{QuantizationStyleEffect.GetQuantStaticValue(24694)}{info.ErrorInfo}",QuantizationStyleEffect.GetQuantStaticValue(16784));
                        return;
                    }

                    // Only ErrorNo is checked; Result is passed on as the second build argument.
                    QuantizationApiResult<string> wquant_result = QuantizationStatic.GetApi().WQuantCreateBackTest();
                    if (wquant_result.ErrorNo != 0)
                    {
                        BackTestState = QuantizationStyleEffect.GetQuantStaticValue(378);
                        BackTestPrompt = "";
                        MessageBox.Error($"{QuantizationStyleEffect.GetQuantStaticValue(27772)}{wquant_result.ErrorInfo}",QuantizationStyleEffect.GetQuantStaticValue(16784));
                        return;
                    }


                    // Both dates use the key-5690 format and the fund is sent as its default
                    // decimal string. The content and the strategy id come from the two earlier
                    // calls.
                    QuantizationApiResult<TemplateBackTestIdInfo> build_info = QuantizationStatic.GetApi().TemplateBackTestBuild(QuantizationStyleEffect.GetQuantStaticValue(27752), wquant_result.Result, CurBackTestFrequency, StartDate.ToString(QuantizationStyleEffect.GetQuantStaticValue(5690)), EndDate.ToString(QuantizationStyleEffect.GetQuantStaticValue(5690)), BackTestFund.ToString(), info.Result.content, strategy_info.Result.strategy_id);
                    if (build_info.ErrorNo != 0)
                    {
                        BackTestState = QuantizationStyleEffect.GetQuantStaticValue(378);
                        BackTestPrompt = "";
                        MessageBox.Error($"{QuantizationStyleEffect.GetQuantStaticValue(24622)}{build_info.ErrorInfo}",QuantizationStyleEffect.GetQuantStaticValue(16784));
                        return;
                    }
                    // Old results, records, chart and log are cleared before the new BackTestID is
                    // set, so the first poll for the new id starts from reset offsets.
                    DataClean();
                    BackTestID = build_info.Result.backtest_id;
                    BackTestState = QuantizationStyleEffect.GetQuantStaticValue(788);
                    // The rename result is not checked, so a failure here does not stop polling.
                    QuantizationStatic.GetApi().TemplateBackTestReName(BackTestID, QuantizationStyleEffect.GetQuantStaticValue(27760));

                    // A delay of 0 makes the first poll run immediately.
                    SetBackTest(0);
                }) ;
            }
        }

        /// <summary>
        /// 加载更多
        /// 下载回测进度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadMoreFunction()
        {
            // Shares IsIdle with the timer callback. A click while a download is running is
            // dropped silently instead of waiting.
            if (!IsIdle) return;
            IsIdle = false;

            //下载回测进度
            QuantizationApiResult<BackTestLogInfo> result = QuantizationStatic.GetApi().GetStrategyBacktestLog(QuantizationStyleEffect.GetQuantStaticValue(788), BackTestID, CurBackTestLogOffset);
            // Same request as D_FillBackTestDetail, but an empty page or an error shows an info
            // box instead of doing nothing.
            if (result.ErrorNo == 0 && !string.IsNullOrEmpty(result.Result.log_content))
            {
                // Advancing the shared offset here means the next timer tick continues after this
                // page.
                CurBackTestLogOffset = result.Result.offset;
                ZALBELIXBackTestLogMessage openChatMessage = new ZALBELIXBackTestLogMessage
                {
                    LogType = QuantizationStyleEffect.GetQuantStaticValue(788),
                    LogContent = result.Result.log_content,
                    GroupId = 199
                };
                EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>()
                    .Publish(openChatMessage);
            }
            else
            {
                MessageBox.Info(QuantizationStyleEffect.GetQuantStaticValue(23630), QuantizationStyleEffect.GetQuantStaticValue(780));
            }
            IsIdle = true;
        }

        /// <summary>
        /// 打开股票K线图，标记委托买卖日期
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void KChartFunction(BackTestEntrustData entrust)
        {
            //日期 -> 0 买入、1 卖出、2 买卖都有
            Dictionary<string, int> dicEntrustFlag = new Dictionary<string, int>();
            // Builds a date-to-flag map over all rows of the clicked stock. A date gets 0 when it
            // only has rows whose EntrustBS is the key-5884 value (what buy rows get), 1 when it
            // only has other rows, and 2 when it has both. For example, a date seen first as a
            // sell (1) and later as a buy becomes 2 and stays 2.
            foreach (var v in BackTestEntrust)
            {
                // Header rows have no StockCode, so they never match a real stock code.
                if (entrust.StockCode == v.StockCode)
                {
                    if (dicEntrustFlag.ContainsKey(v.EntrustDate))
                    {
                        int flag = dicEntrustFlag[v.EntrustDate];
                        if (flag != 2)
                        {
                            if ((v.EntrustBS == QuantizationStyleEffect.GetQuantStaticValue(5884) ? 0 : 1) != flag)
                            {
                                dicEntrustFlag[v.EntrustDate] = 2;
                            }
                        }
                    }
                    else
                    {
                        dicEntrustFlag.Add(v.EntrustDate, v.EntrustBS == QuantizationStyleEffect.GetQuantStaticValue(5884) ? 0 : 1);
                    }
                }
            }

            // First use: the window is created with the stock, the flags and the clicked date,
            // owned by the main window and centred on screen.
            if (StockKChartView == null)
            {
                StockKChartView = new ZALBELIXStockQuoteKChartView(entrust.StockCode, dicEntrustFlag, entrust.EntrustDate)
                {
                    Owner = QuaberixContext.MainWidow
                };
                StockKChartView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                StockKChartView.Show();
                return;
            }

            // Later clicks reload the same window with the new stock and flags, restore it if
            // minimized and bring it to the front.
            StockKChartView.InitStockQuoteKChart(entrust.StockCode, dicEntrustFlag, entrust.EntrustDate);
            if (StockKChartView.WindowState == System.Windows.WindowState.Minimized)
            {
                StockKChartView.WindowState = System.Windows.WindowState.Normal;
            }
            StockKChartView.Show();
            StockKChartView.Activate();
        }

        /// <summary>
        /// 数据清除
        /// 清除回测结果、交易统计、当日委托、下单记录 K线图 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DataClean()
        {
            //界面赋值
            CurGetBackTestDetail = QuantizationStyleEffect.GetQuantStaticValue(788);
            // Both offsets go back to the constructor's starting value, so detail and log
            // downloads begin anew for the next BackTestID.
            CurBackTestLogOffset = QuantizationStyleEffect.GetQuantStaticValue(788);
            // Zeroes every result and statistic, including the win/lose values CountWinAndLoseRate
            // fills.
            StragegyReturn = 0.0M;
            AnnualizedReturn = 0.0M;
            BenchmarkReturn = 0.0M;
            Alpha = 0.0M;
            Beta = 0.0M;
            Sharpe = 0.0M;
            Sortino = 0.0M;
            TradeNumber = 0;
            MaxDrawdown = 0.0M;
            WinNumber = 0;
            LoseNumber = 0;
            WinRate = 0.0M;
            // Both record collections are cleared in place, so bindings to them stay valid.
            BackTestEntrust.Clear();
            BackTestPosition.Clear();
            // Publishes a null chart object so the chart empties, and drops any unsent points.
            RefreshBackTestChart(true);
            //清空回测日志
            ZALBELIXBackTestLogMessage openChatMessage = new ZALBELIXBackTestLogMessage
            {
                LogType = QuantizationStyleEffect.GetQuantStaticValue(23120),
                GroupId = 199
            };
            // A message with the key-23120 LogType and no content is the one used here to empty
            // the log view.
            EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>()
                .Publish(openChatMessage);
            //释放数据
            BackTestInfo = null;
            
        }

        //下载回测详情
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetBackTest(int nextTime = 10000)
        {
            // Re-arms the one-shot timer. nextTime is the delay in milliseconds: 0 fires at once,
            // -1 stops the timer, and the default 10000 gives a ten-second retry. The period of -1
            // makes each tick run once, and the callback chooses the next delay.
            TBackTest?.Change(nextTime, -1);
        }

        //定时下载回测详情
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTimeBackTestTask(object state)
        {
            // If LoadMoreFunction is downloading, retry in 3 seconds instead of running both at
            // once.
            if (!IsIdle)
            {
                SetBackTest(3000);
                return;
            }

            // IsIdle stays false until the end of the callback, covering both the log and the
            // detail downloads.
            IsIdle = false;
            //先下载回测进度日志
            D_FillBackTestDetail();

            //先下载回到详情
            QuantizationApiResult<TemplateBackTestDetailInfo> result = QuantizationStatic.GetApi().TemplateBackTestDetailQuery(BackTestID, CurGetBackTestDetail);
            // ErrorNo 0 with a result means a page of detail arrived. The offset advances and
            // polling continues after 100 ms, so pages are fetched back to back.
            if (result.ErrorNo == 0 && result.Result != null)
            {
                BackTestPrompt = QuantizationStyleEffect.GetQuantStaticValue(23864);
                CurGetBackTestDetail = result.Result.offset;
                // A null list still advances the offset and re-polls; only the list processing is
                // skipped.
                if (result.Result.factor_info_list != null)
                {
                    //先循环一遍应该是很快，所以没有优化
                    //回测详情
                    foreach (var v in result.Result.factor_info_list)
                    {
                        //刷新图表
                        BackTestData backTestData = new BackTestData
                        {
                            BenchmarkReturn = (double)v.benchmark_period_return
                            ,PublishDate = int.Parse(v.publish_time.ToString(QuantizationStyleEffect.GetQuantStaticValue(16648)))
                            ,StragegyReturn = (double)v.algorithm_period_return
                            ,ExcessReturn = ((double)v.algorithm_period_return - (double)v.benchmark_period_return)
                            ,DayIncome = (double)v.pnl
                            ,BuyAmount = v.transactions?.Where(o => o.business_direction == QuantizationStyleEffect.GetQuantStaticValue(22938)).Sum(o => o.business_amount) ?? 0
                            ,SellAmount = v.transactions?.Where(o => o.business_direction == QuantizationStyleEffect.GetQuantStaticValue(71084)).Sum(o => o.business_amount) ?? 0
                        };
                        // PublishDate is int.Parse of publish_time in the key-16648 format, so
                        // that format must produce only digits. ExcessReturn is strategy return
                        // minus benchmark return, e.g. 0.05 - 0.03 = 0.02. Buy and sell amounts
                        // sum business_amount over transactions whose direction is the key-22938
                        // or key-71084 value, and are 0 when transactions is null. Points
                        // accumulate across pages until RefreshBackTestChart(false) runs on a
                        // non-zero ErrorNo.
                        listBackTestData.Add(backTestData);

                        //下单记录
                        if (v.transactions != null && v.transactions.Count() > 0)
                        {
                            // Header row for a day with transactions, titled with the date and the
                            // transaction count; Operation false marks it as a header.
                            BackTestEntrust.Add(new BackTestEntrustData
                            {
                                EntrustTitle = $"{v.publish_time.ToString(QuantizationStyleEffect.GetQuantStaticValue(5690)) + QuantizationStyleEffect.GetQuantStaticValue(23880)}{v.transactions.Count()}{QuantizationStyleEffect.GetQuantStaticValue(23888)}",
                                Operation = false
                            });
                        }
                        // Sell rows are added before buy rows for the same day, so
                        // CountWinAndLoseRate sees a same-day sell before the buy.
                        if (v.transactions != null)
                        foreach (var o in v.transactions)
                        {
                            // Any direction other than the key-22938 value is listed as a sell
                            // with the key-6066 EntrustBS. A create_time of exactly midnight shows
                            // the key-23900 text instead of a time. BusinessBalance is price times
                            // amount, e.g. 10.5 x 200 = 2100, formatted with key 22946;
                            // CountWinAndLoseRate later parses it back.
                            if (o.business_direction != QuantizationStyleEffect.GetQuantStaticValue(22938))
                            {
                                //增加卖出记录
                                BackTestEntrust.Add(new BackTestEntrustData
                                {
                                    EntrustDate = o.create_time.ToString(QuantizationStyleEffect.GetQuantStaticValue(5690))
                                    ,EntrustTime = o.create_time.TimeOfDay == TimeSpan.FromHours(0)?QuantizationStyleEffect.GetQuantStaticValue(23900) : o.create_time.ToString(QuantizationStyleEffect.GetQuantStaticValue(22438))
                                    ,StockCode = o.stock_code
                                    ,EntrustBS =QuantizationStyleEffect.GetQuantStaticValue(6066)
                                    ,BusinessPrice = o.business_price.ToString(QuantizationStyleEffect.GetQuantStaticValue(22946))
                                    ,BusinessAmount = o.business_amount.ToString()
                                    ,BusinessBalance = (o.business_price * o.business_amount).ToString(QuantizationStyleEffect.GetQuantStaticValue(22946))
                                    ,EntrustFee = o.commission.ToString(QuantizationStyleEffect.GetQuantStaticValue(22946))
                                    ,Operation = true
                                });
                            }
                        }
                        if (v.transactions != null)
                        foreach (var o in v.transactions)
                        {
                            // Rows with the key-22938 direction become buys with the key-5884
                            // EntrustBS, the value KChartFunction and CountWinAndLoseRate test
                            // for.
                            if (o.business_direction == QuantizationStyleEffect.GetQuantStaticValue(22938))
                            {
                                //增加买入记录
                                BackTestEntrust.Add(new BackTestEntrustData
                                {
                                    EntrustDate = o.create_time.ToString(QuantizationStyleEffect.GetQuantStaticValue(5690))
                                    ,EntrustTime = o.create_time.TimeOfDay == TimeSpan.FromHours(0) ? QuantizationStyleEffect.GetQuantStaticValue(23900) : o.create_time.ToString(QuantizationStyleEffect.GetQuantStaticValue(22438))
                                    ,StockCode = o.stock_code
                                    ,EntrustBS = QuantizationStyleEffect.GetQuantStaticValue(5884)
                                    ,BusinessPrice = o.business_price.ToString(QuantizationStyleEffect.GetQuantStaticValue(22946))
                                    ,BusinessAmount = o.business_amount.ToString()
                                    ,BusinessBalance = (o.business_price * o.business_amount).ToString(QuantizationStyleEffect.GetQuantStaticValue(22946))
                                    ,EntrustFee = o.commission.ToString(QuantizationStyleEffect.GetQuantStaticValue(22946))
                                    ,Operation = true
                                });
                            }
                        }

                        //持仓记录
                        decimal MarketValue = 0;
                        // Running totals over this day's positions. AccumulatedEarning never
                        // includes cash, while MarketValue adds ending_cash below.
                        decimal AccumulatedEarning = 0;

                        //增加每日日期节点
                        BackTestPosition.Add(new BackTestPositionData
                        {
                            PositionTitle = $"{v.publish_time.ToString(QuantizationStyleEffect.GetQuantStaticValue(5690)) + QuantizationStyleEffect.GetQuantStaticValue(23880)}{v.positions.Count()}{QuantizationStyleEffect.GetQuantStaticValue(23920)}"
                        });

                        // For each stock, market value is last_price x hold_amount and earning is
                        // (last_price - cost_basis) x hold_amount. For example, last 12 and cost
                        // 10 with 100 shares give 1200 and 200.
                        foreach (var p in v.positions)
                        {
                            //增加股票持仓记录节点
                            BackTestPosition.Add(new BackTestPositionData
                            {
                                PositionTime = v.publish_time.TimeOfDay == TimeSpan.FromHours(0)? QuantizationStyleEffect.GetQuantStaticValue(23900) : v.publish_time.ToString(QuantizationStyleEffect.GetQuantStaticValue(22438)),
                                StockCode = p.stock_code,
                                LastPrice = p.last_price.ToString(),
                                PositionAmount = p.hold_amount.ToString(),
                                OpenAvgPrice = p.cost_basis.ToString(),
                                MarketValue = (p.last_price * p.hold_amount).ToString(QuantizationStyleEffect.GetQuantStaticValue(22946)),
                                AccumulatedEarning = ((p.last_price - p.cost_basis) * p.hold_amount).ToString(QuantizationStyleEffect.GetQuantStaticValue(22946))
                            });
                            MarketValue += p.last_price * p.hold_amount;
                            AccumulatedEarning += ((p.last_price - p.cost_basis) * p.hold_amount);
                        }
                        //金额
                        BackTestPosition.Add(new BackTestPositionData
                        {
                            PositionTime = QuantizationStyleEffect.GetQuantStaticValue(23932),
                            MarketValue = v.ending_cash.ToString(QuantizationStyleEffect.GetQuantStaticValue(22946))
                        });
                        // The total row includes cash: 1200 of stock plus 5000 ending_cash shows
                        // 6200, while the earning stays 200.
                        MarketValue += v.ending_cash;

                        //总计
                        BackTestPosition.Add(new BackTestPositionData
                        {
                            MarketValue = QuantizationStyleEffect.GetQuantStaticValue(23940) + MarketValue.ToString(QuantizationStyleEffect.GetQuantStaticValue(22946)),
                            AccumulatedEarning = QuantizationStyleEffect.GetQuantStaticValue(23940) + AccumulatedEarning.ToString(QuantizationStyleEffect.GetQuantStaticValue(22946))
                        });
                    }

                    // Only the latest non-empty page is kept. The summary shown on completion comes from
                    // this page, not from everything that has been downloaded.
                    if (result.Result.factor_info_list.Any())
                    {
                        BackTestInfo = result.Result.factor_info_list;
                    }
            }
                // Reached for every ErrorNo 0 response, even an empty page, so the end of a run is
                // seen only when the server returns another ErrorNo.
                SetBackTest(100);
            }
            else if (result.ErrorNo == 1)
            {
                // ErrorNo 1 ends the run: the state returns to the key-22938 or key-378 value
                // depending on FirstBackTest, the timer stops and the summary is filled.
                BackTestState = FirstBackTest ? QuantizationStyleEffect.GetQuantStaticValue(22938) : QuantizationStyleEffect.GetQuantStaticValue(378);
                BackTestPrompt = QuantizationStyleEffect.GetQuantStaticValue(23950);

                SetBackTest(-1);

                //回测统计
                if (BackTestInfo != null)
                {
                    // The summary values are taken from the last item of the last non-empty page,
                    // not aggregated here. If no page ever had items, they keep their current
                    // values.
                    BackTestDetailInfo info = BackTestInfo.Last();
                    StragegyReturn = info.algorithm_period_return;
                    AnnualizedReturn = info.annualized_return;
                    BenchmarkReturn = info.benchmark_period_return;
                    Alpha = info.alpha;
                    Beta = info.beta;
                    Sharpe = info.sharpe;
                    Sortino = info.sortino;
                    TradeNumber = info.number_of_transactions;
                    MaxDrawdown = info.max_drawdown;
                    // The win/lose counts use the entrust rows accumulated in BackTestEntrust over
                    // all pages.
                    CountWinAndLoseRate();
                }

                // Publishes any chart points collected since the last publication.
                RefreshBackTestChart(false);
                IsButtonVisible = true;
            }
            else if (result.ErrorNo == 2)
            {
                // ErrorNo 2: show the server text, publish the collected points, then ask for the
                // log with the key-378 type from the starting offset to check whether the backtest
                // has stopped.
                BackTestPrompt = result.ErrorInfo;
                RefreshBackTestChart(false);

                //这一版更改了下载逻辑，所以需要服务端验证前面的待回测，验证是否停止，和停止时间
                QuantizationApiResult<BackTestLogInfo> resultLog = QuantizationStatic.GetApi().GetStrategyBacktestLog(QuantizationStyleEffect.GetQuantStaticValue(378), BackTestID, QuantizationStyleEffect.GetQuantStaticValue(788));
                if (resultLog.ErrorNo == 0 && !string.IsNullOrEmpty(resultLog.Result.log_content))
                {
                    // This publish is marshalled to the UI thread, whereas the log publishes in
                    // D_FillBackTestDetail and LoadMoreFunction run on whichever thread calls
                    // them.
                    Execute.OnUIThread(() =>
                    {
                        ZALBELIXBackTestLogMessage openChatMessage = new ZALBELIXBackTestLogMessage
                        {
                            LogType = QuantizationStyleEffect.GetQuantStaticValue(378),
                            LogContent = resultLog.Result.log_content,
                            GroupId = 199
                        };
                        EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>()
                            .Publish(openChatMessage);
                    });
                    //修正状态，显示已经完成并停止回测（结论：虽然可以解决卡死情况，但逻辑会不完全准确）
                    BackTestState = FirstBackTest ? QuantizationStyleEffect.GetQuantStaticValue(22938) : QuantizationStyleEffect.GetQuantStaticValue(378);
                    // A non-empty log is taken to mean the run has stopped: the state is reset,
                    // the prompt becomes the key-23962 text and the timer stops. An empty or
                    // failed log resumes polling after 10 seconds.
                    BackTestPrompt = QuantizationStyleEffect.GetQuantStaticValue(23962);
                    SetBackTest(-1);
                }
                else
                {
                    //重新开启定时下载
                    SetBackTest();
                }
            }
            else if(result.ErrorNo == 3)
            {
                //Web界面由另一台电脑发起回测，已经立刻返回ID，所以此处应该要特殊处理（直接刷新）
                BackTestPrompt = result.ErrorInfo;
                // ErrorNo 3 publishes the collected points and keeps polling every 10 seconds.
                RefreshBackTestChart(false);
                SetBackTest();
            }
            else
            {
                // For any other ErrorNo the previous prompt stays when no error text is given,
                // then polling retries after 10 seconds.
                if (!string.IsNullOrEmpty(result.ErrorInfo))
                {
                    BackTestPrompt = result.ErrorInfo;
                }
                RefreshBackTestChart(false);
                SetBackTest();
            }

            // Reset on every path that returns normally, after the next tick has already been
            // scheduled; an early tick finding it false waits 3 seconds.
            IsIdle = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void D_FillBackTestDetail()
        {
            // Fetches the next log page from the shared offset. Content is published with the
            // key-788 LogType and the offset advances. Empty or failed pages are ignored, so the
            // detail query still runs.
            QuantizationApiResult<BackTestLogInfo> resultLog = QuantizationStatic.GetApi().GetStrategyBacktestLog(QuantizationStyleEffect.GetQuantStaticValue(788), BackTestID, CurBackTestLogOffset);
            if (resultLog.ErrorNo == 0 && !string.IsNullOrEmpty(resultLog.Result.log_content))
            {
                CurBackTestLogOffset = resultLog.Result.offset;
                ZALBELIXBackTestLogMessage openChatMessage = new ZALBELIXBackTestLogMessage
                {
                    LogType = QuantizationStyleEffect.GetQuantStaticValue(788),
                    LogContent = resultLog.Result.log_content,
                    GroupId = 199
                };
                EventAggregator.GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>()
                    .Publish(openChatMessage);
            }
        }

        /// <summary>
        /// 胜率
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CountWinAndLoseRate()
        {
            // Counts rounds per stock over BackTestEntrust, in row order. Buy rows (EntrustBS key
            // 5884) add their parsed BusinessBalance to buy_money and all other rows add to
            // sell_money. A buy arriving after some selling closes the previous round, and a round
            // still holding sell_money is closed after the stock's last row. A round with no sells
            // is not counted.
            int num_win = 0;
            int num_lose = 0;
            decimal win_rate = 0;

            if (BackTestEntrust != null)
            {
                List<string> listStock = BackTestEntrust.Select(t => t.StockCode).Distinct().ToList();

                decimal buy_money = 0;
                decimal sell_money = 0;
                // For example, rows for one stock ordered buy, sell, buy, sell close two rounds:
                // the second buy closes the first round and the end of the loop closes the second.
                foreach (string stock in listStock)
                {
                    // Header rows carry no StockCode and are skipped here.
                    if (!string.IsNullOrEmpty(stock))
                    {
                        foreach (var v in BackTestEntrust.Where(i => i.StockCode == stock))
                        {
                            if (v.EntrustBS == QuantizationStyleEffect.GetQuantStaticValue(5884))
                            {
                                // A closed round counts as a loss when sell_money + buy_money is
                                // above zero, and as a win otherwise.
                                if (sell_money != 0)
                                {
                                    if ((sell_money + buy_money) > 0)
                                    {
                                        num_lose++;
                                    }
                                    else
                                    {
                                        num_win++;
                                    }
                                    buy_money = 0;
                                    sell_money = 0;
                                }

                                // decimal.Parse reads text written with the key-22946 format, so
                                // that format must stay parseable.
                                buy_money = buy_money + decimal.Parse(v.BusinessBalance);
                            }
                            else
                            {
                                sell_money = sell_money + decimal.Parse(v.BusinessBalance);
                            }
                        }

                        if (sell_money != 0)
                        {
                            if ((sell_money + buy_money) > 0)
                            {
                                num_lose++;
                            }
                            else
                            {
                                num_win++;
                            }
                        }

                        // Both sums reset before the next stock, so a round never spans two
                        // stocks.
                        buy_money = 0;
                        sell_money = 0;
                    }
                }
            }
            // The guard gives a rate of 0 when there are no rounds instead of dividing by zero; 1
            // win and 3 losses give 0.25.
            if (num_win > 0 || num_lose > 0)
            {
                win_rate = (decimal)num_win / (num_win + num_lose);
            }


            WinNumber = num_win;
            LoseNumber = num_lose;
            WinRate = win_rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshBackTestChart(bool refresh = false)
        {
            // With true, a null ChartObject is sent first, which empties the chart, and pending
            // points are dropped, so the count check below has nothing to send.
            if (refresh)
            {
                ZALBELIXBacktestChartMessage openChatMessage = new ZALBELIXBacktestChartMessage
                {
                    ChartObject = null,
                    GroupId = 199
                };
                EventAggregator.GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Publish(openChatMessage);
                listBackTestData.Clear();
            }

            // With false, the pending points go out as one message and the list is cleared, so
            // each point is handed to Publish only once.
            if (listBackTestData.Count > 0)
            {
                ZALBELIXBacktestChartMessage openChatMessage = new ZALBELIXBacktestChartMessage
                {
                    ChartObject = listBackTestData,
                    GroupId = 199
                };
                EventAggregator.GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Publish(openChatMessage);
                listBackTestData.Clear();
            }
        }
        #endregion
    }
}
