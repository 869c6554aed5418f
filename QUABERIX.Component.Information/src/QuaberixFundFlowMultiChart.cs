/*
 * Shows the net main-force fund flow of the selected stock as five columns, one for each of the
 * last five fund-flow groups, and refreshes them on a timer. A change of StockCodeKey, template
 * initialization or activation goes through StockCodeKeyChange. That method blanks the columns,
 * records the code, fetches once and arms a one-shot System.Threading.Timer. Each tick moves to
 * the dispatcher, fetches again while the cached quote is neither Closed nor Suspended, and
 * re-arms itself with RefreshInterval. UpdateFlowData runs the fetch on the thread pool and fills
 * the five-slot snapshotDatas array, from which CalculateFlows scales every column against one
 * shared span. Grid resizes rerun CalculateFlows, and deactivation (when enabled) or Dispose stops
 * the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// The template must supply a Grid named PART_ColumnGrid, because its ActualHeight sets the
    /// column heights; OnComponentContentInitialized throws if it is absent.
    /// </summary>
    [TemplatePart(Name = "PART_ColumnGrid", Type = typeof(Grid))]
    public class QuaberixFundFlowMultiChart : ComponentBase, IDisposable
    {
        #region Property/Control

        /// <summary>
        /// Read only by OnComponentDeactived and OnComponentActived. When false, deactivation
        /// leaves the timer running, and activation skips refetching if the timer already tracks
        /// the current code.
        /// </summary>
        public static DependencyProperty EnableActiveAndDeActiveProperty = DependencyProperty.Register(
            "EnableActiveAndDeactive", typeof (bool), typeof (QuaberixFundFlowMultiChart), new PropertyMetadata(false));

        /// <summary>
        /// 组件是否允许在处于非激活状态下挂起刷新报价信息
        /// </summary>
        public bool EnableActiveAndDeactive
        {
            get { return (bool) GetValue(EnableActiveAndDeActiveProperty); }
            set { SetValue(EnableActiveAndDeActiveProperty, value); }
        }

        public static readonly DependencyProperty StockCodeKeyProperty = DependencyProperty.Register(
            "StockCodeKey", typeof (QuoteCode), typeof (QuaberixFundFlowMultiChart),
            new PropertyMetadata(null,OnStockCodeChanged));

        [Description("股票信息")]
        public QuoteCode StockCodeKey
        {
            get { return (QuoteCode) GetValue(StockCodeKeyProperty); }
            set { SetValue(StockCodeKeyProperty, value); }
        }

        /// <summary>
        /// Runs on every StockCodeKey assignment, including null. StockCodeKeyChange ignores the
        /// call until the template is initialized and the component is active.
        /// </summary>
        private static void OnStockCodeChanged(DependencyObject e,DependencyPropertyChangedEventArgs o)
        {
            var instance = e as QuaberixFundFlowMultiChart;
            if (instance != null)
            {
                var stockCode = o.NewValue as QuoteCode;
                instance.StockCodeKeyChange(stockCode);
            } 
        }


        /// <summary>
        /// Only ResetColumnValue uses this, for MainWorthIn; Date and the empty-slot text in
        /// CalculateFlow use a fixed "--".
        /// </summary>
        public static readonly DependencyProperty NullDisplayStringProperty = DependencyProperty.Register(
            "NullDisplayString", typeof (string), typeof (QuaberixFundFlowMultiChart),
            new PropertyMetadata("--"));

        /// <summary>
        /// 空值或者默认显示字符串,默认为 -
        /// </summary>
        [Description("空值或者默认显示字符串,默认为 -")]
        public string NullDisplayString
        {
            get { return (string) GetValue(NullDisplayStringProperty); }
            set { SetValue(NullDisplayStringProperty, value); }
        }

        /// <summary>
        /// 正常值画刷
        /// </summary>
        [Description("股票详情属性值正常颜色")]
        public SolidColorBrush ValueNormalBrush
        {
            get { return (SolidColorBrush) GetValue(ValueNormalBrushProperty); }
            set { SetValue(ValueNormalBrushProperty, value); }
        }

        public static readonly DependencyProperty ValueNormalBrushProperty = DependencyProperty.Register(
            "ValueNormalBrush", typeof (SolidColorBrush), typeof (QuaberixFundFlowMultiChart),
            new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        /// <summary>
        /// 上涨值画刷
        /// </summary>
        [Description("股票详情属性值上涨颜色")]
        public SolidColorBrush ValueUpBrush
        {
            get { return (SolidColorBrush) GetValue(ValueUpBrushProperty); }
            set { SetValue(ValueUpBrushProperty, value); }
        }

        public static readonly DependencyProperty ValueUpBrushProperty = DependencyProperty.Register(
            "ValueUpBrush", typeof (SolidColorBrush), typeof (QuaberixFundFlowMultiChart),
            new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        /// <summary>
        /// 下跌值画刷
        /// </summary>
        [Description("股票详情属性值下跌颜色")]
        public SolidColorBrush ValueDownBrush
        {
            get { return (SolidColorBrush) GetValue(ValueDownBrushProperty); }
            set { SetValue(ValueDownBrushProperty, value); }
        }

        public static readonly DependencyProperty ValueDownBrushProperty = DependencyProperty.Register(
            "ValueDownBrush", typeof (SolidColorBrush), typeof (QuaberixFundFlowMultiChart),
            new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));


        /// <summary>
        /// 分割线的颜色
        /// </summary>
        [Description("分割线颜色")]
        public SolidColorBrush SpliterBrush
        {
            get { return (SolidColorBrush) GetValue(SpliterBrushProperty); }
            set { SetValue(SpliterBrushProperty, value); }
        }

        public static readonly DependencyProperty SpliterBrushProperty = DependencyProperty.Register(
            "SpliterBrush", typeof (SolidColorBrush), typeof (QuaberixFundFlowMultiChart),
            new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));


        /// <summary>
        /// 整个表格的背景色
        /// </summary>
        [Description("表格背景色")]
        public SolidColorBrush MainBackground
        {
            get { return (SolidColorBrush) GetValue(MainBackgroundProperty); }
            set { SetValue(MainBackgroundProperty, value); }
        }

        public static readonly DependencyProperty MainBackgroundProperty = DependencyProperty.Register(
            "MainBackground", typeof (SolidColorBrush), typeof (QuaberixFundFlowMultiChart),
            new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));


        /// <summary>
        /// 头部标题的颜色
        /// </summary>
        [Description("标题栏前景色")]
        public SolidColorBrush TitleForeground
        {
            get { return (SolidColorBrush) GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register(
            "TitleForeground", typeof (SolidColorBrush), typeof (QuaberixFundFlowMultiChart),
            new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        /// <summary>
        /// 普通标签的前景色
        /// </summary>
        [Description("标签前景色")]
        public SolidColorBrush LabelForeground
        {
            get { return (SolidColorBrush) GetValue(LabelForegroundProperty); }
            set { SetValue(LabelForegroundProperty, value); }
        }

        public static readonly DependencyProperty LabelForegroundProperty = DependencyProperty.Register(
            "LabelForeground", typeof (SolidColorBrush), typeof (QuaberixFundFlowMultiChart),
            new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        /// <summary>
        /// Divisor for the displayed net inflow. Integer division truncates toward zero, so a net
        /// of -25000 shows as "-2".
        /// </summary>
        private int DevisionNum = 10000;

        /// <summary>
        /// Delay in milliseconds used each time the one-shot timer is re-armed, so a new value
        /// takes effect at the next re-arm.
        /// </summary>
        public static readonly DependencyProperty RefreshIntervalProperty = DependencyProperty.Register(
            "RefreshInterval", typeof (int), typeof (QuaberixFundFlowMultiChart), new PropertyMetadata(8000));

        /// <summary>
        /// 定时刷新间隔(单位:毫秒)
        /// </summary>
        [Description("定时刷新间隔(单位:毫秒)")]
        public int RefreshInterval
        {
            get { return (int) GetValue(RefreshIntervalProperty); }
            set { SetValue(RefreshIntervalProperty, value); }
        }

        #endregion

        #region Model

        /// <summary>
        /// The five column models map to snapshotDatas slots 0 through 4, from Fifth to Primary, so
        /// Primary shows the last fund-flow group of the reply.
        /// </summary>
        public FundFlowColumnModel FifthColumnModel
        {
            get { return GetValue(() => FifthColumnModel); }
            set { SetValue(() => FifthColumnModel, value); }
        }

        public FundFlowColumnModel FourthColumnModel
        {
            get { return GetValue(() => FourthColumnModel); }
            set { SetValue(() => FourthColumnModel, value); }
        }

        public FundFlowColumnModel ThirdlyColumnModel
        {
            get { return GetValue(() => ThirdlyColumnModel); }
            set { SetValue(() => ThirdlyColumnModel, value); }
        }

        public FundFlowColumnModel SecondaryColumnModel
        {
            get { return GetValue(() => SecondaryColumnModel); }
            set { SetValue(() => SecondaryColumnModel, value); }
        }

        public FundFlowColumnModel PrimaryColumnModel
        {
            get { return GetValue(() => PrimaryColumnModel); }
            set { SetValue(() => PrimaryColumnModel, value); }
        }
        

        #endregion




        #region Implements

        /// <summary>
        /// One-shot timer that is re-armed after each tick. While it is null no refresh chain
        /// exists, and StockCodeKeyChange uses that to choose between creating a timer and
        /// re-arming it.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Code captured by StockCodeKeyChange. GetFundFlowData reads it on a pool thread, and
        /// UpdateFlowData uses it to reject replies for an older code.
        /// </summary>
        string productCode;
        /// <summary>
        /// Holds the code's Mic rather than its MarketCode; OnComponentActived also compares it
        /// against Mic.
        /// </summary>
        string marketCode;
        /// <summary>
        /// Five slots aligned with the column models. A slot with no group stays null and renders
        /// as "--".
        /// </summary>
        IFundFlowSnapshotGrp[] snapshotDatas;

        /// <summary>
        /// Pins the default style so the theme template with PART_ColumnGrid applies, and gives
        /// Background a dark default.
        /// </summary>
        static QuaberixFundFlowMultiChart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixFundFlowMultiChart),
                new FrameworkPropertyMetadata(typeof (QuaberixFundFlowMultiChart)));
            BackgroundProperty.OverrideMetadata(typeof (QuaberixFundFlowMultiChart),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(35, 35, 37))));
        }

        /// <summary>
        /// The models exist before any template or data arrives, so ResetColumnValue and
        /// CalculateFlow can write into them directly.
        /// </summary>
        public QuaberixFundFlowMultiChart()
        {
            FifthColumnModel = new FundFlowColumnModel();
            FourthColumnModel = new FundFlowColumnModel();
            ThirdlyColumnModel = new FundFlowColumnModel();
            SecondaryColumnModel = new FundFlowColumnModel();
            PrimaryColumnModel = new FundFlowColumnModel();

            snapshotDatas=new IFundFlowSnapshotGrp[5];
        }

        Grid columnGrid;
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            //执行模板内部元素的查找操作
            columnGrid = this.FindFirstVisualChild<Grid>("PART_ColumnGrid");
            if(columnGrid==null)
                throw new ArgumentNullException("PART_ColumnGrid");

            // Placeholders show until data arrives. The stored code is then replayed, because
            // StockCodeKeyChange ignored any assignment made before initialization.
            ResetColumnValue();
            if (StockCodeKey != null && !string.IsNullOrEmpty(StockCodeKey.ProdCode) && !string.IsNullOrEmpty(StockCodeKey.MarketCode))
                StockCodeKeyChange(StockCodeKey);

            // Heights depend on the grid's ActualHeight, so each resize rescales the columns from
            // the data already held.
            columnGrid.SizeChanged += OnColumnGridSizeChanged;
        }

        bool disposed = false;

        void OnUpdateTimer(object state)
        {
            // Runs on a pool thread when the timer fires.
            if (timer == null || disposed)
                return;

            if (!Dispatcher.CheckAccess())
            {
                // Re-enters itself through the dispatcher so the checks above run again on the UI
                // thread; a tick queued before Dispose or deactivation then exits here.
                Dispatcher.BeginInvoke(new Action(() => OnUpdateTimer(state)));
                return;
            }

            // Returning here also skips the re-arm below. The chain stays stopped until
            // StockCodeKeyChange receives a valid code and re-arms the existing timer.
            if (StockCodeKey == null || string.IsNullOrEmpty(StockCodeKey.ProdCode) ||
                string.IsNullOrEmpty(StockCodeKey.MarketCode))
                return;

            QuoteSnapshot snapshot = QuaberixContext.QuoteAdapter.GetSnapshotByCache(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
            if (snapshot != null)
            {
                // The fund flow is fetched on the timer only when the cached snapshot reports the
                // stock as neither Closed nor Suspended. If no snapshot is cached, nothing is fetched on
                // this tick.
                if (snapshot.TradeStatus != TradeStatus.Closed && snapshot.TradeStatus != TradeStatus.Suspended)
                    UpdateFlowData();
            }
            if (timer != null)
            {
                // Re-armed after every tick that passes the code check, whether or not a fetch
                // started. UpdateFlowData is not awaited, so the delay counts from the start of
                // the fetch.
                timer.Change(RefreshInterval, Timeout.Infinite);
            }
        }



        void OnColumnGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateFlows();
        }


        private void StockCodeKeyChange(QuoteCode p)
        {
            if (!IsComponentContentInitialized || !IsActived)
                return;

            // The reset comes before validation, so clearing or blanking the code also blanks the
            // columns.
            ResetColumnValue();
            if (p == null || string.IsNullOrEmpty(p.ProdCode) || string.IsNullOrEmpty(p.MarketCode))
                return;

            productCode = p.ProdCode;
            marketCode = p.Mic;

            // The first call fetches now and creates the timer with an immediate first tick. Later
            // calls fetch now and restart the delay at RefreshInterval.
            if (timer == null)
            {
                UpdateFlowData();

                // A timer built with only a callback does not fire until Change is called.
                timer = new Timer(OnUpdateTimer);

                timer.Change(0, Timeout.Infinite);
            }
            else
            {
                UpdateFlowData();
                timer.Change(RefreshInterval, Timeout.Infinite);
            }
        }

        /// <summary>
        /// 重置所有的列的值
        /// </summary>
        private void ResetColumnValue()
        {
            // Height 0 and Normal direction mark "no data". CalculateFlow instead gives an empty
            // slot height 1, once a nonzero scale exists.
            FifthColumnModel.ColumnHeight = 0;
            FifthColumnModel.Date = "--";
            FifthColumnModel.Direction = InOutDirection.Normal;
            FifthColumnModel.MainWorthIn = NullDisplayString;

            FourthColumnModel.ColumnHeight = 0;
            FourthColumnModel.Date = "--";
            FourthColumnModel.Direction = InOutDirection.Normal;
            FourthColumnModel.MainWorthIn = NullDisplayString;

            ThirdlyColumnModel.ColumnHeight = 0;
            ThirdlyColumnModel.Date = "--";
            ThirdlyColumnModel.Direction = InOutDirection.Normal;
            ThirdlyColumnModel.MainWorthIn = NullDisplayString;

            SecondaryColumnModel.ColumnHeight = 0;
            SecondaryColumnModel.Date = "--";
            SecondaryColumnModel.Direction = InOutDirection.Normal;
            SecondaryColumnModel.MainWorthIn = NullDisplayString;

            PrimaryColumnModel.ColumnHeight = 0;
            PrimaryColumnModel.Date = "--";
            PrimaryColumnModel.Direction = InOutDirection.Normal;
            PrimaryColumnModel.MainWorthIn = NullDisplayString;

        }

        
        /// <summary>
        /// 更新图表数据
        /// </summary>
        private async void UpdateFlowData()
        {
            // The fetch runs on the thread pool. Callers start this method on the UI thread, so
            // the code after await resumes there and writes snapshotDatas and the models on that
            // thread.
            IFundFlowSnapshot fundFlow;
            try
            {
                fundFlow = await Task.Run(new Func<IFundFlowSnapshot>(GetFundFlowData));
            }
            catch (Exception)
            {
                // A failed fetch leaves the current values; the next tick tries again.
                return;
            }

            // The reply's ProdCode must equal productCode + "." + marketCode as they stand when
            // the fetch completes, so a reply for a code replaced during the fetch is dropped.
            if (fundFlow != null && fundFlow.Data != null &&
                fundFlow.Data.ProdCode == productCode + "." + marketCode &&
                fundFlow.Data.FundFlowSnapshotGrps != null)
            {
                // Keeps the last five groups and right-aligns them. With 3 groups, take = 0 and
                // skip = 2, so slots 0–1 become null and slots 2–4 get list[0..2]. With 20 groups,
                // take = 15 and all five slots are filled.
                var take = Math.Max(0, fundFlow.Data.FundFlowSnapshotGrps.Count - 5);
                var list = fundFlow.Data.FundFlowSnapshotGrps.Skip(take).ToList();
                var skip = snapshotDatas.Length - list.Count;

                for (int i = 0; i < snapshotDatas.Length; i++)
                {
                    if (i < skip)
                        snapshotDatas[i] = null;
                    else
                        snapshotDatas[i] = list[i - skip];
                }
                CalculateFlows();
            }
        }

        /// <summary>
        /// Returns the span from the most negative net to the most positive one, each side clamped
        /// at zero. The net is super plus large inflow minus their outflows. Nets 300, -100 and 50
        /// give max 300, min -100 and a result of 400; nets 300 and 50 alone give 300.
        /// </summary>
        private long GetMaxFund(IFundFlowSnapshotGrp[] fs)
        {
            long max = 0;
            long min = 0;
            if (fs == null)
                return 0;
            foreach (IFundFlowSnapshotGrp s in fs)
            {
                if (s != null)
                {
                    long r = s.SuperGrp.TurnoverIn + s.LargeGrp.TurnoverIn - s.SuperGrp.TurnoverOut -
                             s.LargeGrp.TurnoverOut;
                    if (r > 0)
                    {
                        max = Math.Max(r, max);
                    }
                    else if (r < 0)
                    {
                        min = Math.Min(r, min);
                    }
                }
            }
            return max - min;

        }

        private void CalculateFlows()
        {
            // All five columns share one scale, so their heights can be compared with each other.
            long max = GetMaxFund(snapshotDatas);
            CalculateFlow(FifthColumnModel, snapshotDatas[0], max);
            CalculateFlow(FourthColumnModel, snapshotDatas[1], max);
            CalculateFlow(ThirdlyColumnModel, snapshotDatas[2], max);
            CalculateFlow(SecondaryColumnModel, snapshotDatas[3], max);
            CalculateFlow(PrimaryColumnModel, snapshotDatas[4], max);
        }


        private void CalculateFlow(FundFlowColumnModel us, IFundFlowSnapshotGrp s, long max)
        {

            // A scale of zero, from no data or all-zero nets, leaves the models as they were, so
            // ResetColumnValue's placeholders remain.
            if (us == null || max <= 0)
                return;

            if (s == null)
            {
                us.Date = "--";
                us.Direction = InOutDirection.Normal;
                us.MainWorthIn = "--";
                us.ColumnHeight = 1;
                return;
            }

            // s.Date is split by integer arithmetic without padding. A value ending in 0705 gives
            // m = 7, d = 5 and the text "7-5".
            var d = s.Date % 100;
            var m = (s.Date / 100) % 100;
            us.Date = string.Format("{0}-{1}", m, d);
            var w = s.SuperGrp.TurnoverIn + s.LargeGrp.TurnoverIn - s.SuperGrp.TurnoverOut - s.LargeGrp.TurnoverOut;
            us.MainWorthIn = (w / DevisionNum).ToString();
            if (w > 0)
            {
                us.Direction = InOutDirection.In;
            }
            else if (w < 0)
            {
                us.Direction = InOutDirection.Out;
            }
            else
            {
                us.Direction = InOutDirection.Normal;
            }

            // Height is the grid height minus 70, times |w| / max. With ActualHeight 270, w = -100
            // and max 400, the column is 200 × 0.25 = 50. Because max spans both signs, the
            // tallest inflow and tallest outflow columns together fill the usable height.
            us.ColumnHeight = (columnGrid.ActualHeight - 70)*(Math.Abs((double) w)/max);
        }

        /// <summary>
        /// Aggregates a whole list into one model. It sums the super and medium groups, whereas the
        /// per-column net above uses the super and large groups.
        /// </summary>
        private void CalculateFlow(FundFlowMultiModel us, List<IFundFlowSnapshotGrp> fs)
        {
            if (us == null || fs == null || StockCodeKey == null)
                return;

            var ss = QuaberixContext.QuoteAdapter.GetSnapshotByCache(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
            // The quote's circulating share count is the divisor below, so a missing quote or a
            // zero count returns before any field is set.
            if (ss == null || ss.CirculationShares == 0)
                return;

            var q = fs.Sum(p => p.SuperGrp.TurnoverIn) + fs.Sum(p => p.MediumGrp.TurnoverIn) -
                    fs.Sum(p => p.SuperGrp.TurnoverOut) - fs.Sum(p => p.MediumGrp.TurnoverOut);

            us.MainWorthIn = (q/DevisionNum).ToString();
            if (q > 0)
            {
                us.Direction = InOutDirection.In;
            }
            else if (q < 0)
            {
                us.Direction = InOutDirection.Out;
            }
            else
            {
                us.Direction = InOutDirection.Normal;
            }

            var q2 = fs.Sum(p => p.SuperGrp.AmountIn) + fs.Sum(p => p.MediumGrp.AmountIn) -
                     fs.Sum(p => p.SuperGrp.AmountOut) - fs.Sum(p => p.MediumGrp.AmountOut);

            // The amount net is divided by the circulating share count and formatted with two
            // decimal places.
            us.MainWorthAmount = (q2/ss.CirculationShares).ToString("0.00");
            if (q > 0)
            {
                us.DirectionWorth = InOutDirection.In;
            }
            else if (q < 0)
            {
                us.DirectionWorth = InOutDirection.Out;
            }
            else
            {
                us.DirectionWorth = InOutDirection.Normal;
            }
        }

 
        protected override void OnComponentDeactived(RoutedEventArgs e)
        {
            base.OnComponentDeactived(e);
            // With the switch off, deactivation leaves the timer running.
            if (!EnableActiveAndDeactive)
                return;

            if (timer != null)
            {
                // The timer is stopped before it is disposed. A tick already queued on the
                // dispatcher then finds the timer null and exits.
                timer.Change(-1, Timeout.Infinite);
                timer.Dispose();
                timer = null;
            }

         
        }

        protected override void OnComponentActived(RoutedEventArgs e)
        {
            base.OnComponentActived(e);
            // With the switch off, a running timer on the current code needs nothing more.
            if (!EnableActiveAndDeactive && timer != null && StockCodeKey != null && StockCodeKey.ProdCode == productCode && StockCodeKey.Mic == marketCode)
                return;

            // After a deactivation the timer is null, so StockCodeKeyChange creates a new one with
            // an immediate fetch.
            if (StockCodeKey != null && !string.IsNullOrEmpty(StockCodeKey.ProdCode) &&
                !string.IsNullOrEmpty(StockCodeKey.MarketCode))
                StockCodeKeyChange(StockCodeKey);

        }

        public void Dispose()
        {
            if (!disposed)
            {
                // Set first, so ticks already queued exit in OnUpdateTimer. A fetch already
                // running still completes and may update the columns.
                disposed = true;
                if (timer != null)
                {
                    timer.Change(-1, Timeout.Infinite);
                    timer.Dispose();
                    timer = null;
                }

            }
        }

        private IFundFlowSnapshot GetFundFlowData()
        {
            // Requests 20 groups, of which UpdateFlowData keeps the last five. Runs on a pool
            // thread and reads the code fields as they are at that moment.
            return QuaberixContext.InformationAdapter.GetFundFlow(productCode, marketCode, 20);
        }
        #endregion
    }
}
