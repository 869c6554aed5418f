/*
 * Shows a list of new share subscriptions in a templated WPF control and sizes its rows to fill
 * the visible list area. When the template content is initialized, the control finds the ListBox
 * and ScrollContentPresenter template parts and binds the list to the shared `_itemSource`
 * collection. It then loads the data on a worker thread and fills the collection back on the UI
 * thread. It also reloads each time the quote adapter reports a connection. `Dispose` clears the
 * collection and detaches the event subscriptions made in the constructor and in `InitControls`.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.CompilerServices;

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// 新股资料 
    /// </summary>
    public class QuaberixInfoNewShares : ComponentBase, IDisposable
    {
        #region 属性

        /// <summary>
        /// The default of 24 is only a starting value, because `CalculateItemHeight` overwrites it
        /// once the list's viewport has a usable height.
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight",
            typeof(double), typeof(QuaberixInfoNewShares), new PropertyMetadata(24.0));

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        /// <summary>
        /// 标题前景色
        /// </summary>
        public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register("TitleForeground",
            typeof(SolidColorBrush), typeof(QuaberixInfoNewShares), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(163, 163, 163))));

        [Description("标题前景色")]
        public SolidColorBrush TitleForeground
        {
            get { return (SolidColorBrush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        /// <summary>
        /// 标题背景色
        /// </summary>
        public static readonly DependencyProperty TitleBackgroundProperty =
            DependencyProperty.Register("TitleBackground", typeof(SolidColorBrush), typeof(QuaberixInfoNewShares),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(37, 37, 39))));

        [Description("标题背景色")]
        public SolidColorBrush TitleBackground
        {
            get { return (SolidColorBrush)GetValue(TitleBackgroundProperty); }
            set { SetValue(TitleBackgroundProperty, value); }
        }

        /// <summary>
        /// 选中背景色
        /// </summary>
        public static readonly DependencyProperty ItemSelectedBackgroundProperty =
            DependencyProperty.Register("ItemSelectedBackground", typeof(SolidColorBrush), typeof(QuaberixInfoNewShares),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(31, 56, 89))));

        [Description("选中背景色")]
        public SolidColorBrush ItemSelectedBackground
        {
            get { return (SolidColorBrush)GetValue(ItemSelectedBackgroundProperty); }
            set { SetValue(ItemSelectedBackgroundProperty, value); }
        }

        /// <summary>
        /// 鼠标移入背景色
        /// </summary>
        public static readonly DependencyProperty ItemMouseOverBackgroundProperty =
            DependencyProperty.Register("ItemMouseOverBackground", typeof(SolidColorBrush), typeof(QuaberixInfoNewShares),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(17, 36, 55))));

        [Description("鼠标移入背景色")]
        public SolidColorBrush ItemMouseOverBackground
        {
            get { return (SolidColorBrush)GetValue(ItemMouseOverBackgroundProperty); }
            set { SetValue(ItemMouseOverBackgroundProperty, value); }
        }

        /// <summary>
        /// 来源前景色
        /// </summary>
        public static readonly DependencyProperty SourceForegroundProperty = DependencyProperty.Register("SourceForeground",
            typeof(SolidColorBrush), typeof(QuaberixInfoNewShares), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(163, 163, 163))));

        [Description("来源前景色")]
        public SolidColorBrush SourceForeground
        {
            get { return (SolidColorBrush)GetValue(SourceForegroundProperty); }
            set { SetValue(SourceForegroundProperty, value); }
        }

        /// <summary>
        /// 是否显示标题行
        /// </summary>
        public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register("ShowTitle", typeof(Visibility), typeof(QuaberixInfoNewShares),
            new PropertyMetadata(Visibility.Visible));

        [Description("是否显示标题行")]
        public Visibility ShowTitle
        {
            get { return (Visibility)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }
        #endregion

        /// <summary>
        /// 数据源
        /// </summary>
        private ObservableCollection<InfoNewSharesModel> _itemSource = new ObservableCollection<InfoNewSharesModel>();

        /// <summary>
        /// 控件的列表
        /// </summary>
        private ListBox _lstBox;

        /// <summary>
        /// 列表高度的ScrollViewer结构元素
        /// </summary>
        private ScrollContentPresenter _scrollPres;

        #region 构造

        static QuaberixInfoNewShares()
        {
            // Points WPF at the style keyed by this type, whose template must provide the PART_
            // elements that `InitControls` looks for.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixInfoNewShares), new FrameworkPropertyMetadata(typeof(QuaberixInfoNewShares)));
            BackgroundProperty.OverrideMetadata(typeof(QuaberixInfoNewShares),
               new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(28, 28, 30))));
            ForegroundProperty.OverrideMetadata(typeof(QuaberixInfoNewShares),
               new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(225, 225, 225))));
        }
        public QuaberixInfoNewShares()
        {
            // In the designer the control skips the event aggregator subscription.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Paired with `Unsubscribe` in `Dispose`.
            UcfContext.EventAggregator.Subscribe(this, null);
        }
        #endregion

        #region

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);
            // `InitControls` runs first so the ListBox is already bound when rows are added. If
            // the template parts are missing, rows are still loaded into `_itemSource` but nothing
            // displays them.
            InitControls();
            LoadNewSharesList();
        }

        private void InitControls()
        {
            _lstBox = VisualTreeOper.FindFirstVisualChild<ListBox>(this, "PART_ListInformationHExt");
            _scrollPres = VisualTreeOper.FindFirstVisualChild<ScrollContentPresenter>(this, "PART_ScrollContentPresenter");
            // Returning here also skips the `OnConnected` subscription, so a control without both
            // parts never reloads on reconnect.
            if (_lstBox == null || _scrollPres == null)
                return;

            _lstBox.ItemsSource = _itemSource;
            CalculateItemHeight(_scrollPres.ActualHeight);
            // Each connection of the quote adapter triggers a fresh load; `Dispose` removes this
            // handler.
            QuaberixContext.QuoteAdapter.OnConnected += OnConnected;
        }

        private void OnConnected(object sender, ServerInfo info, SessionStatus status)
        {
            // The handler may be called off the UI thread, and `_itemSource` is bound to the
            // ListBox, so the reload is queued on the control's Dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LoadNewSharesList();
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateItemHeight(double columnHeight)
        {
            // The number of 26-unit rows that fit is rounded to the nearest whole number, using
            // banker's rounding. For example, a height of 260 gives 10 rows, 250 gives 9.6, which
            // rounds to 10, and 270 gives 10.4, which also rounds to 10.
            int columnNum = Convert.ToInt32(Math.Round(columnHeight / 26));
            // If the viewport is under 13 units tall (including 0 before first layout), columnNum
            // rounds to 0; the current ItemHeight is then kept until a taller layout arrives.
            if (columnNum <= 0)
                return;
            // Stretches or shrinks rows so a whole number of them fills the viewport exactly. In
            // the examples above, heights of 260, 250 and 270 give row heights of 26, 25 and 27.
            ItemHeight = columnHeight / columnNum;
        }
        /// <summary>
        /// 渲染尺寸改变时，重新计算列表项高度
        /// </summary>
        /// <param name="sizeInfo"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // `_scrollPres` stays null until `InitControls` finds it, so resizes before then, or
            // without the template part, are ignored.
            if (_scrollPres != null)
            {
                // This uses the presenter's own height rather than the control's new size, because
                // the list area is only part of the control.
                CalculateItemHeight(_scrollPres.ActualHeight);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void LoadNewSharesList()
        {
            try
            {
                if (QuaberixContext.InformationAdapter == null)
                {
                    QuoteAdapterLogger.Logger.LogError("初始化新股数据", "没有正确的行情接口引用，无法初始化绑定数据");
                    return;
                }

                // The adapter call runs on a worker thread. The await resumes on the calling UI
                // thread, so the collection changes below happen on the thread that owns the
                // binding. Both callers, content initialization and the dispatcher callback, are
                // on that thread.
                var newSharesList = await Task.Run(()=> QuaberixContext.InformationAdapter.GetNewSharesList());
                // The collection is cleared only after the fetch returns, so old rows stay visible
                // while loading. A null result or null `Data` leaves the list empty rather than
                // stale.
                _itemSource.Clear();
                if (newSharesList == null || newSharesList.Data == null)
                    return;

                // Each source record becomes one row; `ApplyDate` and `ApplyPrice` are stored as
                // `Date` and `Price`.
                foreach (var s in newSharesList.Data)
                {
                    _itemSource.Add(new InfoNewSharesModel()
                    {
                        Date = s.ApplyDate,
                        ProdCode = s.ProdCode,
                        ProdName = s.ProdName,
                        ApplyCode = s.ApplyCode,
                        ApplyLimit = s.ApplyLimit,
                        Price = s.ApplyPrice,
                        TotalAmount = s.TotalAmount
                    });
                }
            }
            catch (Exception ex)
            {
                // Because the method is async void, this catch is the only place its failures are
                // handled. An exception while adding rows is logged and leaves the rows added so
                // far in the list.
                QuoteAdapterLogger.Logger.LogException(ex, "加载新股列表");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnComponentDeactived(RoutedEventArgs e)
        {
            // Only forwards to the base class; no loading or cleanup is tied to deactivation.
            base.OnComponentDeactived(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnComponentActived(RoutedEventArgs e)
        {
            // Only forwards to the base class, so activation does not trigger a reload.
            base.OnComponentActived(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Emptying the collection also empties the bound ListBox.
            _itemSource.Clear();
            UcfContext.EventAggregator.Unsubscribe(this);

            // This detaches the reload handler, so later connections no longer call into this
            // control.
            QuaberixContext.QuoteAdapter.OnConnected -= OnConnected;
        }
        #endregion
    }
}
