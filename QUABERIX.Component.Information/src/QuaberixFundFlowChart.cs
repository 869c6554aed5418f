/*
 * Shows a pie chart and net-flow text for one quote code, using fund-flow snapshots fetched off
 * the UI thread. Setting StockCodeKey, finishing template setup and being activated all lead into
 * UpdateData. UpdateData resets the display, records the product code and Mic, fetches once, and
 * starts or reschedules a one-shot timer. Each timer tick moves to the dispatcher, fetches again
 * only while the cached quote shows continuous trading or close transaction, and then arms itself
 * for another RefreshInterval. Update writes the super-plus-large net flow into CurrentFundFlow
 * and rebuilds the pie slices; deactivation and Dispose stop and drop the timer.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Charts;
using TORREBEX.WPF.Charts.Defaults;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Common.ThemesManager;
using QUABERIX.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// The template must supply a PieChart named PART_PieChart. OnComponentContentInitialized looks
    /// it up by that name and throws when it is absent.
    /// </summary>
    [TemplatePart(Name = "PART_PieChart", Type = typeof(PieChart))]
    public class QuaberixFundFlowChart : ComponentBase, IDisposable
    {


        #region Fields

        /// <summary>
        /// Set once by Dispose and read by TimerTask, which first runs on a timer thread. It is
        /// volatile so that thread sees the change without a lock.
        /// </summary>
        private volatile bool _disposed;
        /// <summary>
        /// A one-shot timer (period -1) that is re-armed by hand after each tick. Null means no
        /// refresh is scheduled, and TimerTask checks this before doing any work.
        /// </summary>
        private System.Threading.Timer _timer = null;
        /// <summary>
        /// Product code and Mic captured by UpdateData. GetFundFlow queries with them, and Update
        /// accepts a response only if its ProdCode equals these two joined by a dot.
        /// </summary>
        private string _prodCode;
        private string _mic;
        /// <summary>
        /// Divisor applied to every turnover before it becomes display text; for example, 2,500,000
        /// becomes 250.
        /// </summary>
        private Int32 _valueDivide = 10000;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Backs EnableActiveAndDeactive. The default false keeps the timer running while the
        /// component is deactivated.
        /// </summary>
        public static DependencyProperty EnableActiveAndDeActiveProperty =
                       DependencyProperty.Register("EnableActiveAndDeActive", typeof(bool), typeof(QuaberixFundFlowChart),
                                                      new PropertyMetadata(false));

        public bool EnableActiveAndDeactive
        {
            get { return (bool)GetValue(EnableActiveAndDeActiveProperty); }
            set { SetValue(EnableActiveAndDeActiveProperty, value); }
        }

        /// <summary>
        /// 当前行情
        /// </summary>
        [System.ComponentModel.Description("股票信息")]
        public QuoteCode StockCodeKey
        {
            get { return (QuoteCode)GetValue(StockCodeKeyProperty); }
            set { SetValue(StockCodeKeyProperty, value); }
        }

        /// <summary>
        /// Each change calls StockCodeKeyPropertyChanged, which starts the reload path through
        /// UpdateData.
        /// </summary>
        public static readonly DependencyProperty StockCodeKeyProperty =
            DependencyProperty.Register("StockCodeKey", typeof(QuoteCode), typeof(QuaberixFundFlowChart),
                                        new PropertyMetadata(default(QuoteCode), StockCodeKeyPropertyChanged));

        /// <summary>
        /// Runs on every change, including a change to null. In that case UpdateData clears the
        /// display and returns without touching the timer, so a scheduled tick fires once more,
        /// finds no valid code and is not re-armed.
        /// </summary>
        private static void StockCodeKeyPropertyChanged(DependencyObject e, DependencyPropertyChangedEventArgs o)
        {
            var ucSimpleInfo = e as QuaberixFundFlowChart;
            if (ucSimpleInfo != null)
            {
                var stockCodeKey = o.NewValue as Common.Models.QuoteCode;
                ucSimpleInfo.UpdateData(stockCodeKey);
            }
        }

        /// <summary>
        /// Text that Reset puts into the three turnover fields before data arrives or when the code
        /// is cleared.
        /// </summary>
        [System.ComponentModel.Description("空值或者默认显示字符串,默认为 -")]
        public string NullDisplayString
        {
            get { return (string)GetValue(NullDisplayStringProperty); }
            set { SetValue(NullDisplayStringProperty, value); }
        }

        public static readonly DependencyProperty NullDisplayStringProperty =
            DependencyProperty.Register("NullDisplayString", typeof(string), typeof(QuaberixFundFlowChart),
                                        new PropertyMetadata("-"));

        [System.ComponentModel.Description("股票详情属性值正常颜色")]
        public SolidColorBrush ValueNormalBrush
        {
            get { return (SolidColorBrush)GetValue(ValueNormalBrushProperty); }
            set { SetValue(ValueNormalBrushProperty, value); }
        }

        /// <summary>
        /// Like every brush property in this class, this defaults to plain gray, so in and out
        /// slices look alike until these brushes are set.
        /// </summary>
        public static readonly DependencyProperty ValueNormalBrushProperty =
           DependencyProperty.Register("ValueNormalBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                       new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("股票详情属性值上涨颜色")]
        public SolidColorBrush ValueUpBrush
        {
            get { return (SolidColorBrush)GetValue(ValueUpBrushProperty); }
            set { SetValue(ValueUpBrushProperty, value); }
        }

        public static readonly DependencyProperty ValueUpBrushProperty =
            DependencyProperty.Register("ValueUpBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("股票详情属性值下跌颜色")]
        public SolidColorBrush ValueDownBrush
        {
            get { return (SolidColorBrush)GetValue(ValueDownBrushProperty); }
            set { SetValue(ValueDownBrushProperty, value); }
        }

        public static readonly DependencyProperty ValueDownBrushProperty =
           DependencyProperty.Register("ValueDownBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                       new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("分割线颜色")]
        public SolidColorBrush SpliterBrush
        {
            get { return (SolidColorBrush)GetValue(SpliterBrushProperty); }
            set { SetValue(SpliterBrushProperty, value); }
        }

        public static readonly DependencyProperty SpliterBrushProperty =
            DependencyProperty.Register("SpliterBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("表格背景色")]
        public SolidColorBrush MainBackground
        {
            get { return (SolidColorBrush)GetValue(MainBackgroundProperty); }
            set { SetValue(MainBackgroundProperty, value); }
        }

        public static readonly DependencyProperty MainBackgroundProperty =
            DependencyProperty.Register("MainBackground", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("标题栏前景色")]
        public SolidColorBrush TitleForeground
        {
            get { return (SolidColorBrush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        public static readonly DependencyProperty TitleForegroundProperty =
            DependencyProperty.Register("TitleForeground", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("标题栏前景色")]
        public SolidColorBrush MainForeground
        {
            get { return (SolidColorBrush)GetValue(MainForegroundProperty); }
            set { SetValue(MainForegroundProperty, value); }
        }

        public static readonly DependencyProperty MainForegroundProperty =
           DependencyProperty.Register("MainForeground", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                       new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("标签前景色")]
        public SolidColorBrush LabelForeground
        {
            get { return (SolidColorBrush)GetValue(LabelForegroundProperty); }
            set { SetValue(LabelForegroundProperty, value); }
        }

        /// <summary>
        /// Foreground for the percentage labels drawn inside each data slice and for the
        /// placeholder slice.
        /// </summary>
        public static readonly DependencyProperty LabelForegroundProperty =
           DependencyProperty.Register("LabelForeground", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                       new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("特大单流入色")]
        public SolidColorBrush SuperInBrush
        {
            get { return (SolidColorBrush)GetValue(SuperInBrushProperty); }
            set { SetValue(SuperInBrushProperty, value); }
        }

        /// <summary>
        /// Fill of the super-large inflow slice. TempDisplay also uses it for its single
        /// placeholder slice.
        /// </summary>
        public static readonly DependencyProperty SuperInBrushProperty =
            DependencyProperty.Register("SuperInBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("大单流入色")]
        public SolidColorBrush LargeInBrush
        {
            get { return (SolidColorBrush)GetValue(LargeInBrushProperty); }
            set { SetValue(LargeInBrushProperty, value); }
        }

        public static readonly DependencyProperty LargeInBrushProperty =
            DependencyProperty.Register("LargeInBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("中单流入色")]
        public SolidColorBrush MediumInBrush
        {
            get { return (SolidColorBrush)GetValue(MediumInBrushProperty); }
            set { SetValue(MediumInBrushProperty, value); }
        }

        public static readonly DependencyProperty MediumInBrushProperty =
            DependencyProperty.Register("MediumInBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("小单流入色")]
        public SolidColorBrush LittleInBrush
        {
            get { return (SolidColorBrush)GetValue(LittleInBrushProperty); }
            set { SetValue(LittleInBrushProperty, value); }
        }

        public static readonly DependencyProperty LittleInBrushProperty =
            DependencyProperty.Register("LittleInBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("特大单流出色")]
        public SolidColorBrush SuperOutBrush
        {
            get { return (SolidColorBrush)GetValue(SuperOutBrushProperty); }
            set { SetValue(SuperOutBrushProperty, value); }
        }

        public static readonly DependencyProperty SuperOutBrushProperty =
            DependencyProperty.Register("SuperOutBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("大单流出色")]
        public SolidColorBrush LargeOutBrush
        {
            get { return (SolidColorBrush)GetValue(LargeOutBrushProperty); }
            set { SetValue(LargeOutBrushProperty, value); }
        }

        public static readonly DependencyProperty LargeOutBrushProperty =
            DependencyProperty.Register("LargeOutBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("中单流出色")]
        public SolidColorBrush MediumOutBrush
        {
            get { return (SolidColorBrush)GetValue(MediumOutBrushProperty); }
            set { SetValue(MediumOutBrushProperty, value); }
        }

        public static readonly DependencyProperty MediumOutBrushProperty =
            DependencyProperty.Register("MediumOutBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("小单流出色")]
        public SolidColorBrush LittleOutBrush
        {
            get { return (SolidColorBrush)GetValue(LittleOutBrushProperty); }
            set { SetValue(LittleOutBrushProperty, value); }
        }

        public static readonly DependencyProperty LittleOutBrushProperty =
            DependencyProperty.Register("LittleOutBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("帮助提示前景色")]
        public SolidColorBrush ToolTipInfoForeground
        {
            get { return (SolidColorBrush)GetValue(ToolTipInfoForegroundProperty); }
            set { SetValue(ToolTipInfoForegroundProperty, value); }
        }

        public static readonly DependencyProperty ToolTipInfoForegroundProperty =
            DependencyProperty.Register("ToolTipInfoForeground", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("帮助前景色")]
        public SolidColorBrush ToolTipForeground
        {
            get { return (SolidColorBrush)GetValue(ToolTipForegroundProperty); }
            set { SetValue(ToolTipForegroundProperty, value); }
        }

        public static readonly DependencyProperty ToolTipForegroundProperty =
            DependencyProperty.Register("ToolTipForeground", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("帮助背景色")]
        public SolidColorBrush ToolTipBackground
        {
            get { return (SolidColorBrush)GetValue(ToolTipBackgroundProperty); }
            set { SetValue(ToolTipBackgroundProperty, value); }
        }

        public static readonly DependencyProperty ToolTipBackgroundProperty =
            DependencyProperty.Register("ToolTipBackground", typeof(SolidColorBrush), typeof(QuaberixFundFlowChart),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        [System.ComponentModel.Description("定时刷新间隔(单位:毫秒)")]
        public int RefreshInterval
        {
            get { return (int)GetValue(RefreshIntervalProperty); }
            set { SetValue(RefreshIntervalProperty, value); }
        }

        /// <summary>
        /// Delay in milliseconds before the next one-shot tick, default 8000. It is read each time
        /// the timer is re-armed, so a change takes effect from the following tick.
        /// </summary>
        public static readonly DependencyProperty RefreshIntervalProperty =
            DependencyProperty.Register("RefreshInterval", typeof(int), typeof(QuaberixFundFlowChart),
                                        new PropertyMetadata(8000));

        /// <summary>
        /// 当前的资金流向
        /// </summary>
        public FundFlowModel CurrentFundFlow
        {
            // Holds the text and direction shown beside the chart. The object is created once in
            // the constructor, and Reset and UpdateTurnover then change it in place instead of
            // replacing it.
            get { return GetValue(() => CurrentFundFlow); }
            set { SetValue(() => CurrentFundFlow, value); }
        }

        #endregion Properties

        /// <summary>
        /// Chart from the template. It stays null until OnComponentContentInitialized runs, which
        /// is why Reset checks it before clearing.
        /// </summary>
        private PieChart _PieChart = null;

        static QuaberixFundFlowChart()
        {
            // The control looks up its default style by its own type and gets a dark gray
            // background (RGB 35, 35, 37) unless a background is set.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixFundFlowChart), new FrameworkPropertyMetadata(typeof(QuaberixFundFlowChart)));
            Control.BackgroundProperty.OverrideMetadata(typeof(QuaberixFundFlowChart), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(35, 35, 37))));
        }

        public QuaberixFundFlowChart()
        {
            // Created here so that Reset and UpdateTurnover always have a model to write into.
            CurrentFundFlow = new FundFlowModel();
        }

        #region Methods

        /// <summary>
        /// Runs once the template content is ready. It resolves the chart and clears it, then loads
        /// any valid code set before initialization, because UpdateData ignored that code while the
        /// content was not initialized.
        /// </summary>
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            this._PieChart = VisualTreeOper.FindFirstVisualChild<PieChart>(this, "PART_PieChart");
            if (_PieChart == null)
                throw new ArgumentNullException("_PieChart");
            Reset();

            if (StockCodeKey != null && !string.IsNullOrEmpty(StockCodeKey.ProdCode) && !string.IsNullOrEmpty(StockCodeKey.MarketCode))
            {
                UpdateData(StockCodeKey);
            }
        }

        /// <summary>
        /// Callback of the one-shot timer. It runs first on a pool thread and is then entered again
        /// on the dispatcher.
        /// </summary>
        private void TimerTask(Object state)
        {
            // This check also runs on the dispatcher pass, so a tick queued just before Dispose or
            // deactivation does nothing.
            if (_timer == null || _disposed)
            {
                return;
            }
            // The method queues itself again on the UI thread, because it reads dependency
            // properties and Update changes the chart.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => TimerTask(state)));
                return;
            }

            if (StockCodeKey != null && !string.IsNullOrEmpty(StockCodeKey.ProdCode) && !string.IsNullOrEmpty(StockCodeKey.MarketCode))
            {
                // Fetches only when the cached snapshot shows continuous trading or close
                // transaction. With any other status, or no cached snapshot, the display keeps its
                // last values but the timer is still re-armed.
                var cachedQuote = Core.QuaberixContext.QuoteAdapter.GetSnapshotByCache(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
                if (cachedQuote != null && (cachedQuote.TradeStatus == TradeStatus.ContinuousTrading || cachedQuote.TradeStatus == TradeStatus.CloseTransaction))
                {
                    Update();
                }
                // Re-arms as one-shot after RefreshInterval. If StockCodeKey has become invalid
                // this step is skipped, and the loop ends until UpdateData restarts it.
                _timer?.Change(RefreshInterval, -1);
            }
        }

        /// <summary>
        /// Shared entry point for a new or re-shown code. It does nothing until the template is
        /// initialized and the component is active; otherwise it clears the display and continues
        /// only for a code with both ProdCode and MarketCode set.
        /// </summary>
        private void UpdateData(QuoteCode stockCodeKey)
        {
            if (!this.IsComponentContentInitialized || !this.IsActived)
            {
                return;
            }
            Reset();
            if (stockCodeKey == null ||
                string.IsNullOrEmpty(stockCodeKey.ProdCode) ||
                string.IsNullOrEmpty(stockCodeKey.MarketCode))
            {
                return;
            }

            _prodCode = stockCodeKey.ProdCode;
            _mic = stockCodeKey.Mic;

            // A timer built without a due time does not fire until Change is called. The first
            // call fetches now and gives due time 0, so a tick also runs at once and goes through
            // the trading-status check. Later calls fetch now and push the next tick a full
            // RefreshInterval out.
            if (_timer == null)
            {
                Update();
                _timer = new System.Threading.Timer(TimerTask);
                _timer.Change(0, -1);
            }
            else
            {
                Update();
                _timer.Change(RefreshInterval, -1);
            }

        }

        /// <summary>
        /// Puts the display into its empty state: neutral direction, NullDisplayString in the three
        /// text fields and an empty series set on the chart.
        /// </summary>
        private void Reset()
        {
            this.CurrentFundFlow.Direction = InOutDirection.Normal;
            this.CurrentFundFlow.TurnoverIn = this.NullDisplayString;
            this.CurrentFundFlow.TurnoverOut = this.NullDisplayString; ;
            this.CurrentFundFlow.TurnoverWorth = this.NullDisplayString;

            //饼状图 置空
            if (_PieChart != null)
            {
                _PieChart.Series = new SeriesCollection();
            }
        }

        /// <summary>
        /// 刷新资金流向数据
        /// </summary>
        private async void Update()
        {
            IFundFlowSnapshot fundFlow;
            try
            {
                // GetFundFlow runs on a pool thread. Every caller of Update is on the UI thread,
                // so the code after the await resumes there and can change the chart and model
                // directly. Because the method is async void, its callers do not wait for it.
                fundFlow = await Task.Run<IFundFlowSnapshot>(() => GetFundFlow());
            }
            catch (Exception)
            {
                // A failed fetch leaves the current values; the next tick tries again.
                return;
            }
            // Drops responses for another code, which can arrive when the code changes while a
            // fetch is in progress. For example, with _prodCode 600000 and _mic XSHG, only
            // ProdCode "600000.XSHG" is accepted. Only the first snapshot group is used.
            if (fundFlow != null && fundFlow.Data != null && fundFlow.Data.ProdCode == (_prodCode + '.' + _mic) && fundFlow.Data.FundFlowSnapshotGrps != null)
            {
                var model = fundFlow.Data.FundFlowSnapshotGrps?.FirstOrDefault();
                if (model != null)
                {
                    //计算 净流向  并 赋值          
                    UpdateTurnover(CurrentFundFlow, model.SuperGrp, model.LargeGrp);
                    // The text fields are always updated first. The chart then gets a placeholder
                    // when all eight turnovers are zero, since there is no total to split into
                    // shares.
                    if (model.SuperGrp.TurnoverIn == 0 && model.SuperGrp.TurnoverOut == 0 &&
                         model.LargeGrp.TurnoverIn == 0 && model.LargeGrp.TurnoverOut == 0 &&
                         model.MediumGrp.TurnoverIn == 0 && model.MediumGrp.TurnoverOut == 0 &&
                         model.LittleGrp.TurnoverIn == 0 && model.LittleGrp.TurnoverOut == 0)
                    {
                        TempDisplay();
                    }
                    else
                    {
                        //饼状图赋值
                        UpdateFundFlowInOutItemCollection(model);
                    }
                }
            }
        }

        /// <summary>
        /// Placeholder chart for a snapshot with no turnover: one slice of value 1 with an empty
        /// label, so the chart shows a full unlabeled circle instead of nothing.
        /// </summary>
        private void TempDisplay()
        {
            PieSeries pieSeries = new PieSeries
            {
                StrokeThickness = 0,
                Title = "",
                FontSize = 12,
                Foreground = LabelForeground,
                DataLabels = true,
                LabelPosition = PieLabelPosition.InsideSlice,
                Fill = SuperInBrush,
                Values = new ChartValues<ObservableValue> { new ObservableValue(1) },
                PushOut = 1,
                LabelPoint = c => ("")
            };
            SeriesCollection series = new SeriesCollection
               {
                   pieSeries
               };
            _PieChart.Series = series;
        }

        /// <summary>
        /// Builds eight slices, four inflows and then four outflows, each holding one group's
        /// turnover; a slice's size is its share of the sum of all eight. In and out slices share
        /// label text, so only the fill brush tells them apart. For example, a super inflow of 100
        /// out of a total of 400 is labelled 25% with the culture's percent format.
        /// </summary>
        private void UpdateFundFlowInOutItemCollection(IFundFlowSnapshotGrp model)
        {
            //特大单
            var itemSuperIn = CreatePieSerie(SuperInBrush);
            itemSuperIn.Values = new ChartValues<ObservableValue> { new ObservableValue(model.SuperGrp.TurnoverIn) };
            // Participation is the share of the slice in the pie total, not an amount, so the
            // label text shows it as a percentage.
            itemSuperIn.LabelPoint = c => (string.Format("{0}{1:P}", "特大单 ", c.Participation));
            //大单
            var itemLargeIn = CreatePieSerie(LargeInBrush);
            itemLargeIn.Values = new ChartValues<ObservableValue> { new ObservableValue(model.LargeGrp.TurnoverIn) };
            itemLargeIn.LabelPoint = c => (string.Format("{0}{1:P}", "大单 ", c.Participation));
            //中单
            var itemMeidumIn = CreatePieSerie(MediumInBrush);
            itemMeidumIn.Values = new ChartValues<ObservableValue> { new ObservableValue(model.MediumGrp.TurnoverIn) };
            itemMeidumIn.LabelPoint = c => (string.Format("{0}{1:P}", "中单 ", c.Participation));
            //小单
            var itemLittleIn = CreatePieSerie(LittleInBrush);
            itemLittleIn.Values = new ChartValues<ObservableValue> { new ObservableValue(model.LittleGrp.TurnoverIn) };
            itemLittleIn.LabelPoint = c => (string.Format("{0}{1:P}", "小单 ", c.Participation));

            //特大单
            var itemSuperOut = CreatePieSerie(SuperOutBrush);
            itemSuperOut.Values = new ChartValues<ObservableValue> { new ObservableValue(model.SuperGrp.TurnoverOut) };
            itemSuperOut.LabelPoint = c => (string.Format("{0}{1:P}", "特大单 ", c.Participation));
            //大单
            var itemLargeOut = CreatePieSerie(LargeOutBrush);
            itemLargeOut.Values = new ChartValues<ObservableValue> { new ObservableValue(model.LargeGrp.TurnoverOut) };
            itemLargeOut.LabelPoint = c => (string.Format("{0}{1:P}", "大单 ", c.Participation));
            //中单
            var itemMediumPut = CreatePieSerie(MediumOutBrush);
            itemMediumPut.Values = new ChartValues<ObservableValue> { new ObservableValue(model.MediumGrp.TurnoverOut) };
            itemMediumPut.LabelPoint = c => (string.Format("{0}{1:P}", "中单 ", c.Participation));
            //小单
            var itemLittlePut = CreatePieSerie(LittleOutBrush);
            itemLittlePut.Values = new ChartValues<ObservableValue> { new ObservableValue(model.LittleGrp.TurnoverOut) };
            itemLittlePut.LabelPoint = c => (string.Format("{0}{1:P}", "小单 ", c.Participation));

            // This order sets the order of slices around the pie. Replacing the whole collection
            // drops all previous slices.
            SeriesCollection series = new SeriesCollection { itemSuperIn, itemLargeIn, itemMeidumIn, itemLittleIn, itemSuperOut, itemLargeOut, itemMediumPut, itemLittlePut };
            _PieChart.Series = series;
        }

        /// <summary>
        /// Shared look for every data slice, with labels inside the slice. Callers fill in Values
        /// and LabelPoint.
        /// </summary>
        private PieSeries CreatePieSerie(Brush brush)
        {
            return new PieSeries
            {
                StrokeThickness = 0,
                Title = "",
                FontSize = 12,
                Foreground = LabelForeground,
                DataLabels = true,
                LabelPosition = PieLabelPosition.InsideSlice,
                Fill = brush,
                PushOut = 1,
            };
        }

        /// <summary>
        /// 根据特大单,大单的数据计算 净流向 并赋值
        /// </summary>
        private void UpdateTurnover(FundFlowModel newItem, IFundFlowInOutItem grp1, IFundFlowInOutItem grp2)
        {
            // Inflow text is the two groups' inflows summed and divided by _valueDivide, outflow
            // text likewise, and the net is inflow minus outflow. For example, inflows 1,500,000
            // and 500,000 with outflows 300,000 and 200,000 give In 200, Out 50 and net 1,500,000,
            // so Direction is In and TurnoverWorth is 150. A null argument leaves the model
            // unchanged.
            if (newItem == null || grp1 == null || grp2 == null) return;
            newItem.TurnoverIn = ((grp1.TurnoverIn + grp2.TurnoverIn) / _valueDivide).ToString();
            newItem.TurnoverOut = ((grp1.TurnoverOut + grp2.TurnoverOut) / _valueDivide).ToString();
            var value = grp1.TurnoverIn + grp2.TurnoverIn - grp1.TurnoverOut - grp2.TurnoverOut;
            if (value > 0)
            {
                newItem.Direction = InOutDirection.In;
            }
            else if (value < 0)
            {
                newItem.Direction = InOutDirection.Out;
            }
            else
            {
                newItem.Direction = InOutDirection.Normal;
            }
            newItem.TurnoverWorth = (value / _valueDivide).ToString();
        }

        /// <summary>
        /// Single-group counterpart of UpdateTurnover with the same scaling and sign rule. For
        /// example, inflow 30,000 and outflow 50,000 give In 3, Out 5 and net -20,000, so Direction
        /// is Out and TurnoverWorth is -2.
        /// </summary>
        private void UpdateTurnoverWithin(FundFlowModel newItem, IFundFlowInOutItem grp1)
        {
            if (newItem == null || grp1 == null) return;
            newItem.TurnoverIn = (grp1.TurnoverIn / _valueDivide).ToString();
            newItem.TurnoverOut = string.Format("{0}", grp1.TurnoverOut / _valueDivide);
            var value = grp1.TurnoverIn - grp1.TurnoverOut;
            if (value > 0)
            {
                newItem.Direction = InOutDirection.In;
            }
            else if (value < 0)
            {
                newItem.Direction = InOutDirection.Out;
            }
            else
            {
                newItem.Direction = InOutDirection.Normal;
            }
            newItem.TurnoverWorth = (value / _valueDivide).ToString();
        }

        /// <summary>
        /// Stops and releases the timer only when EnableActiveAndDeactive is true; otherwise
        /// refreshing goes on while deactivated. The values already shown stay in place either way.
        /// </summary>
        protected override void OnComponentDeactived(RoutedEventArgs e)
        {
            base.OnComponentDeactived(e);
            if (!this.EnableActiveAndDeactive)
                return;
            _timer?.Change(Timeout.Infinite, Timeout.Infinite);
            _timer?.Dispose();
            _timer = null;
        }

        protected override void OnComponentActived(RoutedEventArgs e)
        {
            base.OnComponentActived(e);
            // With the switch off, a running timer on the current code needs nothing more.
            if (!this.EnableActiveAndDeactive && _timer != null && StockCodeKey != null && StockCodeKey.ProdCode == _prodCode && StockCodeKey.Mic == _mic)
                return;
            // For a valid code, UpdateData then clears the display, fetches at once, and recreates
            // or reschedules the timer. Validity is judged on MarketCode, while the early-return
            // check above compares Mic.
            if (StockCodeKey != null && !string.IsNullOrEmpty(StockCodeKey.ProdCode) && !string.IsNullOrEmpty(StockCodeKey.MarketCode))
            {
                UpdateData(StockCodeKey);
            }
        }

        /// <summary>
        /// Can be called more than once: the flag makes a second call return early. It also stops a
        /// tick already queued, since TimerTask checks the flag before doing anything.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _timer?.Change(Timeout.Infinite, Timeout.Infinite);
            _timer?.Dispose();
            _timer = null;
        }

        /// <summary>
        /// 获取资金流向
        /// </summary>
        /// <returns></returns>
        private IFundFlowSnapshot GetFundFlow()
        {
            // Runs inside Task.Run, so it reads _prodCode and _mic from a pool thread. Any
            // exception it throws is caught in Update, which keeps the current values.
            return QuaberixContext.InformationAdapter.GetFundFlow(_prodCode, _mic, 1);
        }
        #endregion Methods
    }
}
