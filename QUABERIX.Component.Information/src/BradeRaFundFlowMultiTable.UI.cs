/*
 * A WPF templated control that shows net main-capital fund flow for a stock over its last 5, 10,
 * 20 and 60 groups of fund-flow data. A new StockCodeKey, content initialization or activation
 * calls RefreshView(QuoteCode). It resets the four models to placeholders, stores the product code
 * and Mic, fetches once, and then starts or re-arms a one-shot System.Threading.Timer. Each timer
 * tick calls RefreshView(object) on a pool thread, moves to the dispatcher, fetches only when the
 * cached snapshot's trade status allows, and re-arms itself with RefreshInterval. RefreshData
 * fetches off the UI thread, and FillData sums the super- and large-group in and out values into
 * each model. When EnableActiveAndDeactive is set, deactivation stops and drops the timer; Dispose
 * always does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using TORREBEX.WPF.Charts;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using System.ComponentModel;

namespace QUABERIX.Component.Information
{
    [TemplatePart(Name = "PART_ColumnGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_PieChart", Type = typeof(PieChart))]
    public class QuaberixFundFlowMultiTable : ComponentBase, IDisposable
    {
        /// <summary>
        /// Registered under the name "EnableActiveAndDeactive" with a default of false. When true,
        /// deactivation stops the timer and activation always reloads. When false, the timer keeps
        /// running while inactive.
        /// </summary>
        public static DependencyProperty EnableActiveAndDeActiveProperty = DependencyProperty.Register("EnableActiveAndDeactive", typeof(bool), typeof(QuaberixFundFlowMultiTable), new PropertyMetadata(false));
        public bool EnableActiveAndDeactive
        {
            get { return (bool)GetValue(EnableActiveAndDeActiveProperty); }
            set { SetValue(EnableActiveAndDeActiveProperty, value); }
        }

        /// <summary>
        /// Registered in the static constructor with OnStockCodeKeyPropertyChanged as its change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty StockCodeKeyProperty;
        [Description("股票信息")]
        public QuoteCode StockCodeKey
        {
            get { return (QuoteCode)this.GetValue(StockCodeKeyProperty); }
            set { this.SetValue(StockCodeKeyProperty, value); }
        }

        /// <summary>
        /// The new value is typed QuoteCode, so the call below binds to the RefreshView(QuoteCode)
        /// overload, not the timer callback. A null new value still resets the models to
        /// placeholders when the control is initialized and active, because RefreshView clears them
        /// before it checks the code.
        /// </summary>
        private static void OnStockCodeKeyPropertyChanged(DependencyObject e, DependencyPropertyChangedEventArgs o)
        {
            QuaberixFundFlowMultiTable source = e as QuaberixFundFlowMultiTable;
            if (source != null)
            {
                QuoteCode newValue = (o.NewValue as QuoteCode);
                source.RefreshView(newValue);
            }
        }

        /// <summary>
        /// Default "-". InitializeData writes this text into every model field before any data
        /// arrives and whenever the code changes.
        /// </summary>
        public static readonly DependencyProperty NullDisplayStringProperty;
        [Description("空值或者默认显示字符串,默认为 -")]
        public String NullDisplayString
        {
            get { return (String)this.GetValue(NullDisplayStringProperty); }
            set { this.SetValue(NullDisplayStringProperty, value); }
        }

        /// <summary>
        /// This brush and the brush properties below default to a gray SolidColorBrush set in the
        /// static constructor.
        /// </summary>
        public static readonly DependencyProperty ValueNormalBrushProperty;
        [Description("股票详情属性值正常颜色")]
        public SolidColorBrush ValueNormalBrush
        {
            get { return (SolidColorBrush)GetValue(ValueNormalBrushProperty); }
            set { SetValue(ValueNormalBrushProperty, value); }
        }

        public static readonly DependencyProperty ValueUpBrushProperty;
        [Description("股票详情属性值上涨颜色")]
        public SolidColorBrush ValueUpBrush
        {
            get { return (SolidColorBrush)GetValue(ValueUpBrushProperty); }
            set { SetValue(ValueUpBrushProperty, value); }
        }

        public static readonly DependencyProperty ValueDownBrushProperty;
        [Description("股票详情属性值下跌颜色")]
        public SolidColorBrush ValueDownBrush
        {
            get { return (SolidColorBrush)GetValue(ValueDownBrushProperty); }
            set { SetValue(ValueDownBrushProperty, value); }
        }

        public static readonly DependencyProperty SpliterBrushProperty;
        [Description("分割线颜色")]
        public SolidColorBrush SpliterBrush
        {
            get { return (SolidColorBrush)GetValue(SpliterBrushProperty); }
            set { SetValue(SpliterBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBackgroundProperty;
        [Description("表格背景色")]
        public SolidColorBrush MainBackground
        {
            get { return (SolidColorBrush)GetValue(MainBackgroundProperty); }
            set { SetValue(MainBackgroundProperty, value); }
        }

        public static readonly DependencyProperty TitleForegroundProperty;
        [Description("标题栏前景色")]
        public SolidColorBrush TitleForeground
        {
            get { return (SolidColorBrush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        public static readonly DependencyProperty LabelForegroundProperty;
        [Description("标签前景色")]
        public SolidColorBrush LabelForeground
        {
            get { return (SolidColorBrush)GetValue(LabelForegroundProperty); }
            set { SetValue(LabelForegroundProperty, value); }
        }

        /// <summary>
        /// Delay in milliseconds before the one-shot timer fires again, default 8000. It is read on
        /// the UI thread after each tick and when an existing timer is re-armed for a new code.
        /// </summary>
        public static readonly DependencyProperty RefreshIntervalProperty;
        [Description("定时刷新间隔(单位:毫秒)")]
        public int RefreshInterval
        {
            get { return (int)this.GetValue(RefreshIntervalProperty); }
            set { this.SetValue(RefreshIntervalProperty, value); }
        }

        /// <summary>
        /// The four models hold display text and directions for the 5, 10, 20 and 60 group windows.
        /// The instance constructor creates them, so InitializeData can write to them directly.
        /// </summary>
        public FundFlowMultiModel Day5MultiModel
        {
            get { return GetValue(() => Day5MultiModel); }
            set { SetValue(() => Day5MultiModel, value); }
        }

        public FundFlowMultiModel Day10MultiModel
        {
            get { return GetValue(() => Day10MultiModel); }
            set { SetValue(() => Day10MultiModel, value); }
        }

        public FundFlowMultiModel Day20MultiModel
        {
            get { return GetValue(() => Day20MultiModel); }
            set { SetValue(() => Day20MultiModel, value); }
        }

        public FundFlowMultiModel Day60MultiModel
        {
            get { return GetValue(() => Day60MultiModel); }
            set { SetValue(() => Day60MultiModel, value); }
        }
        static QuaberixFundFlowMultiTable()
        {
            #region DependencyPropertyRegister
            StockCodeKeyProperty = DependencyProperty.Register("StockCodeKey", typeof(QuoteCode), typeof(QuaberixFundFlowMultiTable), new PropertyMetadata(null, OnStockCodeKeyPropertyChanged));

            NullDisplayStringProperty = DependencyProperty.Register("NullDisplayString", typeof(string), typeof(QuaberixFundFlowMultiTable), new PropertyMetadata("-"));

            ValueNormalBrushProperty = DependencyProperty.Register("ValueNormalBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowMultiTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
            ValueUpBrushProperty = DependencyProperty.Register("ValueUpBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowMultiTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
            ValueDownBrushProperty = DependencyProperty.Register("ValueDownBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowMultiTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
            SpliterBrushProperty = DependencyProperty.Register("SpliterBrush", typeof(SolidColorBrush), typeof(QuaberixFundFlowMultiTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
            MainBackgroundProperty = DependencyProperty.Register("MainBackground", typeof(SolidColorBrush), typeof(QuaberixFundFlowMultiTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
            TitleForegroundProperty = DependencyProperty.Register("TitleForeground", typeof(SolidColorBrush), typeof(QuaberixFundFlowMultiTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
            LabelForegroundProperty = DependencyProperty.Register("LabelForeground", typeof(SolidColorBrush), typeof(QuaberixFundFlowMultiTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

            RefreshIntervalProperty = DependencyProperty.Register("RefreshInterval", typeof(int), typeof(QuaberixFundFlowMultiTable), new PropertyMetadata(8000));
            #endregion DependencyPropertyRegister

            // Makes the control look up its default style by its own type. The background defaults
            // to the dark gray RGB (35, 35, 37).
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixFundFlowMultiTable), new FrameworkPropertyMetadata(typeof(QuaberixFundFlowMultiTable)));
            BackgroundProperty.OverrideMetadata(typeof(QuaberixFundFlowMultiTable), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(35, 35, 37))));
        }

        /// <summary>
        /// The models must exist before InitializeData or a property change callback touches them.
        /// </summary>
        public QuaberixFundFlowMultiTable()
        {
            Day5MultiModel = new FundFlowMultiModel();
            Day10MultiModel = new FundFlowMultiModel();
            Day20MultiModel = new FundFlowMultiModel();
            Day60MultiModel = new FundFlowMultiModel();
        }

        /// <summary>
        /// RefreshView(QuoteCode) returns early until content is initialized. A StockCodeKey set
        /// before that point, for example in XAML, is loaded here instead.
        /// </summary>
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            // 初始化数据
            InitializeData();

            if (StockCodeKey != null && !String.IsNullOrEmpty(StockCodeKey.ProdCode) && !String.IsNullOrEmpty(StockCodeKey.MarketCode))
            {
                RefreshView(StockCodeKey);
            }
        }

        /// <summary>
        /// _Disposed stops timer ticks once Dispose runs. A null _Timer means no polling is
        /// scheduled. _UnitProportion divides the net turnover for display.
        /// </summary>
        bool _Disposed;
        Timer _Timer;
        int _UnitProportion = 10000;

        /// <summary>
        /// Copies taken on the UI thread. The Task.Run fetch reads these fields on a pool thread,
        /// where reading the dependency property would not be allowed. OnComponentActived also
        /// compares them with the current key.
        /// </summary>
        string _ProdCode;
        string _Mic;

        /// <summary>
        /// Timer callback, which runs on a thread-pool thread. After deactivation or Dispose the
        /// timer is null or _Disposed is set, so a tick that is already queued stops here without
        /// re-arming.
        /// </summary>
        void RefreshView(object state)
        {
            if (_Timer == null || _Disposed)
            {
                return;
            }
            // The steps below read dependency properties and update models, so the work moves to
            // the dispatcher. The checks above run again there, so a timer dropped in the meantime
            // still ends the chain.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => { RefreshView(state); }));
                return;
            }

            // Returning here skips the re-arm below, so polling stops until RefreshView(QuoteCode)
            // arms the timer again.
            if (StockCodeKey == null || string.IsNullOrEmpty(StockCodeKey.ProdCode) || string.IsNullOrEmpty(StockCodeKey.MarketCode))
            {
                return;
            }

            var sp = QuaberixContext.QuoteAdapter.GetSnapshotByCache(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
            if (sp != null)
            {
                // A timer tick fetches data only when the cached snapshot reports neither Suspended
                // nor Closed. In those two statuses, or with no snapshot, the tick only reschedules
                // itself.
                if (sp.TradeStatus != TradeStatus.Suspended && sp.TradeStatus != TradeStatus.Closed)
                {
                    RefreshData();
                }
            }

            // The due time is RefreshInterval and the period is Infinite, so the next tick is
            // scheduled only after this one has run. Callbacks never pile up, though a fetch
            // started by RefreshData may still be pending.
            _Timer?.Change(RefreshInterval, Timeout.Infinite);
        }

        void RefreshView(QuoteCode quoteCode)
        {
            // Nothing is reset or fetched before content initialization or while inactive.
            // OnComponentContentInitialized and OnComponentActived call this again later.
            if (!IsComponentContentInitialized || !IsActived)
            {
                return;
            }

            // 清除数据
            InitializeData();

            // With no usable code the models keep their placeholders. An existing timer then stops
            // on its next tick at the StockCodeKey check.
            if (quoteCode == null || string.IsNullOrEmpty(quoteCode.ProdCode) || string.IsNullOrEmpty(quoteCode.MarketCode))
            {
                return;
            }

            _ProdCode = quoteCode.ProdCode;
            // The code is validated with MarketCode, but the fetch and the later comparisons use
            // Mic. Snapshot lookups go by MarketCode.
            _Mic = quoteCode.Mic;

            // 启动定时器
            if (_Timer == null)
            {
                RefreshData();
                _Timer = new Timer(new TimerCallback(RefreshView));
                _Timer.Change(0, Timeout.Infinite);
            }
            else
            {
                RefreshData();
                _Timer.Change(RefreshInterval, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Resets every window to NullDisplayString and Normal direction, so values for the
        /// previous code are not shown while the first fetch for the new code is pending.
        /// </summary>
        void InitializeData()
        {
            Day5MultiModel.MainWorthIn = NullDisplayString;
            Day5MultiModel.MainWorthAmount = NullDisplayString;
            Day5MultiModel.Direction = InOutDirection.Normal;
            Day5MultiModel.DirectionWorth = InOutDirection.Normal;

            Day10MultiModel.MainWorthIn = NullDisplayString;
            Day10MultiModel.MainWorthAmount = NullDisplayString;
            Day10MultiModel.Direction = InOutDirection.Normal;
            Day10MultiModel.DirectionWorth = InOutDirection.Normal;

            Day20MultiModel.MainWorthIn = NullDisplayString;
            Day20MultiModel.MainWorthAmount = NullDisplayString;
            Day20MultiModel.Direction = InOutDirection.Normal;
            Day20MultiModel.DirectionWorth = InOutDirection.Normal;

            Day60MultiModel.MainWorthIn = NullDisplayString;
            Day60MultiModel.MainWorthAmount = NullDisplayString;
            Day60MultiModel.Direction = InOutDirection.Normal;
            Day60MultiModel.DirectionWorth = InOutDirection.Normal;
        }

        /// <summary>
        /// Always called on the UI thread. After the awaited Task.Run, execution resumes on the
        /// dispatcher context, so FillData updates the models on the UI thread.
        /// </summary>
        async void RefreshData()
        {
            IFundFlowSnapshot ds;
            try
            {
                ds = await Task.Run(() =>
                {
                    // Asks for 60 groups, the size of the largest window filled below.
                    return QuaberixContext.InformationAdapter.GetFundFlow(_ProdCode, _Mic, 60);
                });
            }
            catch (Exception)
            {
                // A failed fetch leaves the current values; the next tick tries again.
                return;
            }
            // The response must match the current code in the form "<ProdCode>_<Mic>", for example
            // "ABC" and "M" give "ABC_M". A late reply for an earlier code, which changed
            // _ProdCode during the await, is dropped.
            if (ds != null && ds.Data != null && ds.Data.ProdCode == _ProdCode + "_" + _Mic && ds.Data.FundFlowSnapshotGrps != null)
            {
                // Each window takes the tail of the list. With 8 groups, the 5 window skips 3,
                // while the 10, 20 and 60 windows skip max(0, negative) = 0 and all sum the same 8
                // groups.
                int skip = Math.Max(0, ds.Data.FundFlowSnapshotGrps.Count - 5);
                List<IFundFlowSnapshotGrp> _list_5days = ds.Data.FundFlowSnapshotGrps.Skip(skip).ToList();
                FillData(Day5MultiModel, _list_5days);

                skip = Math.Max(0, ds.Data.FundFlowSnapshotGrps.Count - 10);
                List<IFundFlowSnapshotGrp> _list_10days = ds.Data.FundFlowSnapshotGrps.Skip(skip).ToList();
                FillData(Day10MultiModel, _list_10days);

                skip = Math.Max(0, ds.Data.FundFlowSnapshotGrps.Count - 20);
                List<IFundFlowSnapshotGrp> _list_20days = ds.Data.FundFlowSnapshotGrps.Skip(skip).ToList();
                FillData(Day20MultiModel, _list_20days);

                skip = Math.Max(0, ds.Data.FundFlowSnapshotGrps.Count - 60);
                List<IFundFlowSnapshotGrp> _list_60days = ds.Data.FundFlowSnapshotGrps.Skip(skip).ToList();
                FillData(Day60MultiModel, _list_60days);
            }
        }

        /// <summary>
        /// Leaves the model unchanged when there is no key, no cached snapshot or zero
        /// CirculationShares. The check on zero keeps the per-share division below from dividing by
        /// zero.
        /// </summary>
        void FillData(FundFlowMultiModel model, List<IFundFlowSnapshotGrp> list)
        {
            if (model == null || list == null || StockCodeKey==null)
            {
                return;
            }

            var sp = QuaberixContext.QuoteAdapter.GetSnapshotByCache(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
            if (sp == null || sp.CirculationShares == 0)
            {
                return;
            }

            // Net main turnover is the super-group and large-group inflow minus their outflow,
            // summed as long over every group in the window.
            long mainTurnover = list.Sum(p => p.SuperGrp.TurnoverIn) + list.Sum(p => p.LargeGrp.TurnoverIn)
                - list.Sum(p => p.SuperGrp.TurnoverOut) - list.Sum(p => p.LargeGrp.TurnoverOut);
            // Integer division truncates toward zero. For example, 1234567 shows "123" and -5000
            // shows "0". Direction comes from the undivided sign, so a net of 5000 shows "0" with
            // direction In.
            model.MainWorthIn = (mainTurnover / _UnitProportion).ToString();
            if (mainTurnover > 0)
            {
                model.Direction = InOutDirection.In;
            }
            else if (mainTurnover < 0)
            {
                model.Direction = InOutDirection.Out;
            }
            else
            {
                model.Direction = InOutDirection.Normal;
            }

            // The same in-minus-out sum, this time over amounts instead of turnover.
            long mainAmout = list.Sum(p => p.SuperGrp.AmountIn) + list.Sum(p => p.LargeGrp.AmountIn)
                - list.Sum(p => p.SuperGrp.AmountOut) - list.Sum(p => p.LargeGrp.AmountOut);
            // Net amount per circulating share, shown with four decimals. DirectionWorth again
            // follows the sign of the undivided net amount.
            model.MainWorthAmount = (mainAmout / sp.CirculationShares).ToString("0.0000"); // 金额
            if (mainAmout > 0)
            {
                model.DirectionWorth = InOutDirection.In;
            }
            else if (mainAmout < 0)
            {
                model.DirectionWorth = InOutDirection.Out;
            }
            else
            {
                model.DirectionWorth = InOutDirection.Normal;
            }
        }

        /// <summary>
        /// With the switch off, deactivation leaves the timer running. With it on, the timer is
        /// stopped and released, and a tick already queued stops when it finds _Timer null.
        /// </summary>
        protected override void OnComponentDeactived(RoutedEventArgs e)
        {
            base.OnComponentDeactived(e);
            if (!this.EnableActiveAndDeactive)
            {
                return;
            }

            _Timer?.Change(-1, Timeout.Infinite);
            _Timer?.Dispose();
            _Timer = null;
        }

        protected override void OnComponentActived(RoutedEventArgs e)
        {
            base.OnComponentActived(e);
            // With the switch off, a running timer on the current code needs nothing more.
            if (!this.EnableActiveAndDeactive && _Timer != null && StockCodeKey != null && StockCodeKey.ProdCode == _ProdCode && StockCodeKey.Mic == _Mic)
            {
                return;
            }

            // After the timer was dropped, or when the code differs from the stored copies, this
            // clears the models, fetches, and creates a new timer.
            if (StockCodeKey != null && !String.IsNullOrEmpty(StockCodeKey.ProdCode) && !String.IsNullOrEmpty(StockCodeKey.MarketCode))
            {
                RefreshView(StockCodeKey);
            }
        }

        /// <summary>
        /// Runs its body once. Afterwards any tick returns at the _Disposed check without
        /// re-arming.
        /// </summary>
        public void Dispose()
        {
            if (!_Disposed)
            {
                _Disposed = true;
                _Timer?.Change(-1, Timeout.Infinite);
                _Timer?.Dispose();
                _Timer = null;
            }
        }
    }
}
