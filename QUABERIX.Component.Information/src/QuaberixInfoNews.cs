/*
 * Shows a news list for one security, chosen through the StockCodeKey dependency property, and
 * keeps it refreshed. Setting the code stores ProdCode and MarketCode and, once the template
 * content is initialized, calls LoadData. LoadData fetches news on a background task and starts a
 * DispatcherTimer that refetches every RefreshInterval minutes while the component is active.
 * Fetched items are merged in place into infoList, which is bound to the ListBox found in the
 * template. A left click on an item raises the bubbling InfoClicked routed event and, unless a
 * handler marks it handled, shows the item's URL in one detail window shared by every instance. A
 * quote server reconnect triggers a reload, and Dispose detaches the click and connection handlers
 * and stops the timer.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// 核加-资讯列表（咨询）
    /// </summary>
    public class QuaberixInfoNews : QUABERIX.Core.ComponentBase, IDisposable
    {
        #region 字段
        /// <summary>
        /// Created lazily by StartRefreshTimer and then reused; as a DispatcherTimer it ticks on
        /// the UI thread, so its handler can touch infoList directly.
        /// </summary>
        private DispatcherTimer refreshTimer;//定时刷新定时器
        /// <summary>
        /// Bound as the ListBox ItemsSource; UpdateNewsList trims, overwrites and appends entries
        /// here instead of replacing the collection, so existing row objects are reused.
        /// </summary>
        private ObservableCollection<InformationModel> infoList = new ObservableCollection<InformationModel>();

        /// <summary>
        /// Stays null if the template has no matching named part, in which case InitControls
        /// returns before binding or attaching any handler.
        /// </summary>
        private ListBox infoListBox;//资讯列表控件
        private ScrollContentPresenter infoScrollPresenter;//资讯列表滚动容器
        /// <summary>
        /// Static, so one window is shared by every instance of the control; null means no window
        /// is open, and OnDetailClosed resets it.
        /// </summary>
        private static InformationDetailWnd detailWindow = null;//资讯详情打开窗口

        /// <summary>
        /// Empty after construction, then replaced in InitControls by the adapter's value, or null
        /// when InformationAdapter is null.
        /// </summary>
        private string newsWebAddress;//资讯页面地址
        #endregion

        #region 路由事件
        /// <summary>
        /// 新闻列表单击事件
        /// </summary>
        public static readonly RoutedEvent InfoClickedEvent = EventManager.RegisterRoutedEvent(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(816), RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler),
                                                        typeof(QuaberixInfoNews));

        /// <summary>
        /// 新闻列表单击事件
        /// </summary>
        [System.ComponentModel.Description("新闻列表单击事件")]
        public event QuaberixInfoDetailEventHandler InfoClicked
        {
            // The CLR event wraps the routed event, so subscribers use += and -= while the
            // element's routed handler store keeps the delegates.
            add { AddHandler(InfoClickedEvent, value); }
            remove { RemoveHandler(InfoClickedEvent, value); }
        }

        /// <summary>
        /// RaiseEvent bubbles the args up from this control; a handler that sets Handled stops the
        /// built-in detail window in OnListBoxItemClick.
        /// </summary>
        protected virtual void OnInfoClicked(QuaberixInfoDetailEventArgs args)
        {
            RaiseEvent(args);
        }
        #endregion

        #region 窗体属性

        /// <summary>
        /// Defaults to true; when false, OnComponentActived and OnComponentDeactived leave the
        /// timer alone, although OnRefreshTimerTick still skips ticks while the component is
        /// inactive.
        /// </summary>
        public static System.Windows.DependencyProperty EnableActiveAndDeActiveProperty = System.Windows.DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(918), typeof(bool), typeof(QuaberixInfoNews), new System.Windows.PropertyMetadata(true));
        public bool EnableActiveAndDeactive
        {
            get
            {
                return (bool)GetValue(EnableActiveAndDeActiveProperty);
            }
            set
            {
                SetValue(EnableActiveAndDeActiveProperty, value);
            }
        }

        /// <summary>
        /// 列表中每项行高
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(1922), typeof(double), typeof(QuaberixInfoNews), new PropertyMetadata(24.0));
        /// <summary>
        /// 列表中每项行高
        /// </summary>
        public double ItemHeight
        {
            // Default 24, but SetItemHeight overwrites it whenever the scroll presenter height is
            // known, so rows fill the viewport exactly.
            get
            {
                return (double)GetValue(ItemHeightProperty);
            }
            set
            {
                SetValue(ItemHeightProperty, value);
            }
        }

        /// <summary>
        /// 标题前景色
        /// </summary>
        public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(1184), typeof(SolidColorBrush), typeof(QuaberixInfoNews), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xa3, 0xa3, 0xa3))));

        /// <summary>
        /// 标题前景色
        /// </summary>
        [System.ComponentModel.Description("标题前景色")]
        public SolidColorBrush TitleForeground
        {
            get
            {
                return (SolidColorBrush)GetValue(TitleForegroundProperty);
            }
            set
            {
                SetValue(TitleForegroundProperty, value);
            }
        }

        /// <summary>
        /// 标题背景色
        /// </summary>
        public static readonly DependencyProperty TitleBackgroundProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(720), typeof(SolidColorBrush), typeof(QuaberixInfoNews), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x27))));

        /// <summary>
        /// 标题背景色
        /// </summary>
        [System.ComponentModel.Description("标题背景色")]
        public SolidColorBrush TitleBackground
        {
            get
            {
                return (SolidColorBrush)GetValue(TitleBackgroundProperty);
            }
            set
            {
                SetValue(TitleBackgroundProperty, value);
            }
        }

        /// <summary>
        /// 选中背景色
        /// </summary>
        public static readonly DependencyProperty ItemSelectedBackgroundProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(1946), typeof(SolidColorBrush), typeof(QuaberixInfoNews), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x1f, 0x38, 0x59))));

        /// <summary>
        /// 选中背景色
        /// </summary>
        [System.ComponentModel.Description("选中背景色")]
        public SolidColorBrush ItemSelectedBackground
        {
            get
            {
                return (SolidColorBrush)GetValue(ItemSelectedBackgroundProperty);
            }
            set
            {
                SetValue(ItemSelectedBackgroundProperty, value);
            }
        }

        /// <summary>
        /// 鼠标移入背景色
        /// </summary>
        public static readonly DependencyProperty ItemMouseOverBackgroundProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(1994), typeof(SolidColorBrush), typeof(QuaberixInfoNews), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x11, 0x24, 0x37))));

        /// <summary>
        /// 鼠标移入背景色
        /// </summary>
        [System.ComponentModel.Description("鼠标移入背景色")]
        public SolidColorBrush ItemMouseOverBackground
        {
            get
            {
                return (SolidColorBrush)GetValue(ItemMouseOverBackgroundProperty);
            }
            set
            {
                SetValue(ItemMouseOverBackgroundProperty, value);
            }
        }

        /// <summary>
        /// 股票信息 (ProdCode、MarketType)
        /// </summary>
        public static readonly DependencyProperty StockCodeKeyProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(968), typeof(QuoteCode), typeof(QuaberixInfoNews), new PropertyMetadata(null, OnStockNameChanged));

        /// <summary>
        /// The current security codes; RefreshNews captures them before awaiting and compares
        /// after, to drop results fetched for a code that was since replaced.
        /// </summary>
        private string ProdCode { get; set; }
        private string MarketCode { get; set; }

        /// <summary>
        /// 股票信息
        /// </summary>
        [System.ComponentModel.Description("股票信息")]
        public QuoteCode StockCodeKey
        {
            get
            {
                return (QuoteCode)GetValue(StockCodeKeyProperty);
            }
            set
            {
                SetValue(StockCodeKeyProperty, value);
            }
        }

        /// <summary>
        /// Property-changed callback for StockCodeKey; it forwards the new value to SetProdCode,
        /// and a null new value clears the list there.
        /// </summary>
        private static void OnStockNameChanged(DependencyObject e, DependencyPropertyChangedEventArgs o)
        {
            QuaberixInfoNews detail = e as QuaberixInfoNews;
            if (detail != null)
            {
                QuoteCode stock = o.NewValue as QuoteCode;
                detail.SetProdCode(stock);
            }
        }

        private void SetProdCode(QuoteCode info)
        {
            // A null code or an empty ProdCode clears the list and the stored codes, so later
            // timer ticks load nothing.
            if (info == null || string.IsNullOrEmpty(info.ProdCode))
            {
                ProdCode = null;
                MarketCode = null;
                infoList.Clear();
                return;
            }
            // The codes are stored even before the template is ready, so the LoadData call in
            // OnComponentContentInitialized picks them up later.
            ProdCode = info.ProdCode;
            MarketCode = info.MarketCode;
            // Before content initialization the ListBox has not been located yet, so loading is
            // deferred rather than run now.
            if (!IsComponentContentInitialized)
            {
                return;
            }
            LoadData();
        }

        /// <summary>
        /// 日期格式
        /// </summary>
        public static readonly DependencyProperty DateFormatProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(2258), typeof(string), typeof(QuaberixInfoNews), new PropertyMetadata(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(2282)));

        /// <summary>
        /// 日期格式
        /// </summary>
        [System.ComponentModel.Description("日期格式")]
        public string DateFormat
        {
            // Used for items published on an earlier day; items dated today use TimeFormat
            // instead, as chosen in UpdateNewsList.
            get { return (string)GetValue(DateFormatProperty); }
            set { SetValue(DateFormatProperty, value); }
        }

        /// <summary>
        /// 时间格式
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(2296), typeof(string), typeof(QuaberixInfoNews), new PropertyMetadata(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(2320)));

        /// <summary>
        /// 时间格式
        /// </summary>
        [System.ComponentModel.Description("时间格式")]
        public string TimeFormat
        {
            get { return (string)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }

        /// <summary>
        /// 是否显示资讯类别
        /// </summary>
        public static readonly DependencyProperty IsShowInfoTypeProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(2334), typeof(bool), typeof(QuaberixInfoNews), new PropertyMetadata(false));

        /// <summary>
        /// 是否显示资讯类别
        /// </summary>
        [System.ComponentModel.Description("是否显示资讯类别")]
        public bool IsShowInfoType
        {
            get { return (bool)GetValue(IsShowInfoTypeProperty); }
            set { SetValue(IsShowInfoTypeProperty, value); }
        }

        /// <summary>
        /// 定时刷新间隔
        /// </summary>
        public static readonly DependencyProperty RefreshIntervalProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(1646), typeof(int), typeof(QuaberixInfoNews), new PropertyMetadata(1));

        /// <summary>
        /// 定时刷新间隔
        /// </summary>
        [System.ComponentModel.Description("定时刷新间隔")]
        public int RefreshInterval
        {
            get
            {
                // Read in minutes by StartRefreshTimer via TimeSpan.FromMinutes; the default 1
                // means one refresh per minute, and zero or a negative value stops the timer.
                return (int)GetValue(RefreshIntervalProperty);
            }
            set
            {
                SetValue(RefreshIntervalProperty, value);
            }
        }

        /// <summary>
        /// 是否显示标题行
        /// </summary>
        public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(2080), typeof(Visibility), typeof(QuaberixInfoNews), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 是否显示标题行
        /// </summary>
        [System.ComponentModel.Description("是否显示标题行")]
        public Visibility ShowTitle
        {
            get
            {
                return (Visibility)GetValue(ShowTitleProperty);
            }
            set
            {
                SetValue(ShowTitleProperty, value);
            }
        }

        /// <summary>
        /// Shown as an item's source when its Media is null or empty; SourceToolTip still receives
        /// the raw Media value.
        /// </summary>
        public static readonly DependencyProperty NullDisplayStringProperty = DependencyProperty.Register(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(2366), typeof(string), typeof(QuaberixInfoNews), new PropertyMetadata(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(1020)));

        /// <summary>
        /// 资讯来源为空时显示字符串
        /// </summary>
        [System.ComponentModel.Description("资讯来源为空时显示字符串")]
        public string NullDisplayString
        {
            get
            {
                return (string)GetValue(NullDisplayStringProperty);
            }
            set
            {
                SetValue(NullDisplayStringProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the theme style keyed on this type, and the
        /// Background and Foreground overrides change those defaults only for this control type.
        /// </summary>
        static QuaberixInfoNews()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixInfoNews), new FrameworkPropertyMetadata(typeof(QuaberixInfoNews)));
            //重写非派生类属性值
            BackgroundProperty.OverrideMetadata(typeof(QuaberixInfoNews),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x1c, 0x1c, 0x1e))));
            ForegroundProperty.OverrideMetadata(typeof(QuaberixInfoNews),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xe1, 0xe1, 0xe1))));
        }

        /// <summary>
        /// Design-time instances return before subscribing to the event aggregator; runtime
        /// instances are unsubscribed in Dispose.
        /// </summary>
        public QuaberixInfoNews()
        {
            newsWebAddress = string.Empty;
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            //订阅事件总线
            TORREBEX.WPF.Core.UcfContext.EventAggregator.Subscribe(this);
        }
        #region Override
        /// <summary>
        /// 组件内容被初始化后被触发的事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            // The base runs first, then InitControls must locate the template parts before
            // LoadData fills the list they display.
            base.OnComponentContentInitialized(e);

            InitControls();
            LoadData();
        }

        private void InitControls()
        {
            // Both parts are found by name in the visual tree; the ListBox receives the data and
            // the presenter's height drives row sizing.
            infoListBox = VisualTreeOper.FindFirstVisualChild<ListBox>(this, XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(2102));
            infoScrollPresenter = VisualTreeOper.FindFirstVisualChild<ScrollContentPresenter>(this, XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(2140));
            if (infoListBox == null || infoScrollPresenter == null)
            {
                return;
            }
            //绑定数据
            infoListBox.ItemsSource = infoList;
            //绑定点击事件
            infoListBox.PreviewMouseLeftButtonDown += OnListBoxItemClick;

            //设置列表项高度
            SetItemHeight(infoScrollPresenter.ActualHeight);

            // The null-conditional call leaves newsWebAddress null when no information adapter is
            // configured.
            newsWebAddress = QuaberixContext.InformationAdapter?.GetNewsWebAddr();

            // A reconnect reloads the list through QuoteAdapter_OnConnected; Dispose removes this
            // handler.
            QuaberixContext.QuoteAdapter.OnConnected += QuoteAdapter_OnConnected;
        }

        /// <summary>
        /// Hooked to PreviewMouseLeftButtonDown, so it runs on the tunnelling pass before the
        /// ListBox handles the click; clicks that do not resolve to a ListBoxItem holding an
        /// InformationModel, such as on empty space, are ignored.
        /// </summary>
        private async void OnListBoxItemClick(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is DependencyObject clickedElement))
                return;
            // ContainerFromElement walks up from the clicked element to the item container that
            // owns it, or returns null.
            var listBoxItem = ItemsControl.ContainerFromElement(infoListBox, clickedElement);
            if (!(listBoxItem is ListBoxItem))
                return;

            var model = (listBoxItem as ListBoxItem).Content as InformationModel;
            if (model == null)
                return;

            // When no snapshot is found, name stays empty and prodCode stays the raw ProdCode for
            // building urlHeader.
            string name = string.Empty;
            string prodCode = ProdCode;
            // The cached snapshot is tried first; only on a cache miss is GetSnapshot run on the
            // thread pool, and a failure there is logged while the click continues with the
            // default values.
            QuoteSnapshot stockInfo = QuaberixContext.QuoteAdapter.GetSnapshotByCache(ProdCode, MarketCode);
            if (stockInfo == null)
            {
                try
                {
                    stockInfo = await Task.Run(GetStockInfo);
                }
                catch (Exception ex)
                {
                    QuoteAdapterLogger.Logger.LogException(ex, XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(4524), TORREBEX.Log.HSLogLevel.Normal);
                }
            }
            if (stockInfo != null)
            {
                // Trailing whitespace is trimmed from the name, and DisplayProdCode replaces the
                // raw code only when it is non-empty.
                name = stockInfo.Name.TrimEnd();
                if (!string.IsNullOrEmpty(stockInfo.DisplayProdCode))
                {
                    prodCode = stockInfo.DisplayProdCode;
                }
            }
            // The same urlHeader goes into the routed event args and to the detail window, so
            // listeners and the built-in window receive identical values.
            string urlHeader = string.Format(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(4684), prodCode, name);

            QuaberixInfoDetailEventArgs args = new QuaberixInfoDetailEventArgs(model, urlHeader, InfoClickedEvent);
            OnInfoClicked(args);

            if (args.Handled)
            {
                //如果已被处理
                return;
            }
            //从这里想到个问题，如果后面一直点击列表的话，这里需要始终修改已打开的窗口进行显示
            //也就是说，假如点了10次数据，这只会新建1次窗口，打开9次新页面
            if (detailWindow == null)
            {
                //创建新闻窗口
                detailWindow = new InformationDetailWnd(model.URL, urlHeader);
                // The owner ties the window to the hosting window, and the Closed handler clears
                // the static field so the next click builds a new window.
                detailWindow.Owner = Window.GetWindow(this);
                detailWindow.Closed += OnDetailClosed;
                detailWindow.Show();
            }
            else
            {
                // With a window already open, the new URL is opened in it and Show is called
                // again.
                detailWindow.OpenPage(model.URL, urlHeader);
                detailWindow.Show();
            }
        }

        /// <summary>
        /// BeginInvoke queues LoadData on the control's dispatcher, where infoList and the
        /// DispatcherTimer belong, whatever thread raises OnConnected.
        /// </summary>
        private void QuoteAdapter_OnConnected(object sender, ServerInfo ss, SessionStatus ssss)
        {
            Dispatcher.BeginInvoke(
            new Action(() =>
            {
                LoadData();
            }));
        }

        /// <summary>
        /// Splits the available height into a whole number of rows of about 26 units. Example:
        /// height 250 gives 250/26 ≈ 9.6, rounded to 10 rows, so ItemHeight becomes 25; a height of
        /// 12 rounds to 0 rows and leaves ItemHeight unchanged.
        /// </summary>
        private void SetItemHeight(double actualHeight)
        {
            //关于列表项高度：
            //1.列表项个数应该是整数；

            //窗口高度/列表项
            int count = Convert.ToInt32(Math.Round(actualHeight / 26));
            if (count <= 0)
            {
                return;
            }
            ItemHeight = actualHeight / count;
        }

        /// <summary>
        /// The interval is read afresh on every call and the timer is stopped before it restarts,
        /// so each call resets the countdown and picks up a changed RefreshInterval.
        /// </summary>
        private void StartRefreshTimer()
        {
            if (RefreshInterval > 0)
            {
                if (refreshTimer == null)
                {
                    refreshTimer = new DispatcherTimer();
                    refreshTimer.Tick += OnRefreshTimerTick;
                }
                refreshTimer.Stop();
                refreshTimer.Interval = TimeSpan.FromMinutes(RefreshInterval);
                refreshTimer.Start();
            }
            else
            {
                refreshTimer?.Stop();
            }
        }

        /// <summary>
        /// Ticks are skipped while the component is inactive; passing true makes an empty response
        /// keep the current items instead of clearing them.
        /// </summary>
        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            if (!IsActived)
            {
                return;
            }
            //此处为定时刷新资讯
            RefreshNews(true);
        }
        #endregion

        #region 方法
        /// <summary>
        /// Row height is recomputed from the presenter's height on every resize; before
        /// InitControls has found the presenter, nothing is done.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (infoScrollPresenter != null)
            {
                SetItemHeight(infoScrollPresenter.ActualHeight);
            }
        }

        /// <summary>
        /// 页面加载数据
        /// </summary>
        private void LoadData()
        {
            //根据股票名称获取资讯
            RefreshNews();
            // Every LoadData restarts the timer, so a code change or reconnect also resets the
            // refresh countdown.
            StartRefreshTimer();
        }

        /// <summary>
        /// 获取资讯
        /// </summary>
        ///  isTimerRefresh=false非定时器刷新 isTimerRefresh=true定时器触发刷新
        private async void RefreshNews(bool isTimerRefresh = false)
        {
            // Snapshot of the codes taken before the await, compared after the fetch to detect a
            // product switch.
            String prodCode = ProdCode;
            String marketCode = MarketCode;

            if (string.IsNullOrEmpty(ProdCode))
            {
                return;
            }
            // Without an adapter the call logs an error and returns, leaving the list as it is.
            if (QuaberixContext.InformationAdapter == null)
            {
                QuoteAdapterLogger.Logger.LogError(XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(3876), XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(4340));
                return;
            }

            try
            {
                // GetNewsList runs on the thread pool; the continuation resumes on the UI thread,
                // where infoList may be changed.
                var list = await Task.Run(GetNewsList);

                //异步期间客户端点击了其他产品
                if (ProdCode != prodCode || MarketCode != marketCode)
                {
                    return;
                }

                // A null or empty response clears the list only for a non-timer load; a timer
                // refresh keeps the items already shown.
                if (list == null || list.Data == null || list.Data.Count == 0)
                {
                    if (!isTimerRefresh)
                    {
                        infoList.Clear();
                    }
                    return;
                }

                UpdateNewsList(list.Data);
            }
            catch (Exception e)
            {
                // Exceptions from the fetch or from the update are logged and swallowed, so the
                // list keeps whatever state it reached.
                QuoteAdapterLogger.Logger.LogException(e, XMJsL8WgwUtl1lYjtJ.N1SZKIc9egiDCIqGk8.kUtldGN0lv(4434));
            }
        }

        /// <summary>
        /// 更新资讯列表
        /// </summary>
        /// <param name="data"></param>
        private void UpdateNewsList(List<INewsItem> data)
        {
            // Surplus rows are removed from the end first. Example: 5 rows and 3 new items make
            // the loop run twice, removing indexes 4 and 3; then rows 0 to 2 are overwritten.
            if (infoList.Count > data.Count)
            {
                for (int i = (infoList.Count - data.Count); i > 0; i--)
                {
                    infoList.RemoveAt(infoList.Count - 1);
                }
            }

            for (int i = 0; i < data.Count; i++)
            {
                if (infoList.Count <= i)
                {
                    // Indexes beyond the current count are appended; with 3 rows and 5 items,
                    // indexes 3 and 4 are added here.
                    infoList.Add(new InformationModel
                    {
                        Date = (
                        data[i].PublishDate.Date == DateTime.Today ? data[i].PublishDate.ToString(TimeFormat) : data[i].PublishDate.ToString(DateFormat)),
                        Title = data[i].InfoTitle,
                        ID = data[i].NewsId,
                        Source = string.IsNullOrEmpty(data[i].Media) ? NullDisplayString : data[i].Media,
                        SourceToolTip = data[i].Media,
                        URL = data[i].URL
                    });
                }
                else
                {
                    // An item whose PublishDate falls on today's local date shows TimeFormat, any
                    // other shows DateFormat; existing rows are overwritten field by field.
                    infoList[i].Date = (
                        data[i].PublishDate.Date == DateTime.Today ? data[i].PublishDate.ToString(TimeFormat) : data[i].PublishDate.ToString(DateFormat));
                    infoList[i].Title = data[i].InfoTitle;
                    infoList[i].ID = data[i].NewsId;
                    infoList[i].Source = string.IsNullOrEmpty(data[i].Media) ? NullDisplayString : data[i].Media;
                    infoList[i].SourceToolTip = data[i].Media;
                    infoList[i].URL = data[i].URL;
                }
            }
            // The ItemsSource is set again to the same collection after the merge.
            infoListBox.ItemsSource = infoList;
        }
        #endregion
        #region 生命周期、销毁

        /// <summary>
        /// 窗口失活时要执行的行为
        /// </summary>
        /// <param name="e"></param>
        protected override void OnComponentDeactived(RoutedEventArgs e)
        {
            // The base handler runs first; when EnableActiveAndDeactive is false the timer keeps
            // running.
            base.OnComponentDeactived(e);
            if (!EnableActiveAndDeactive)
            {
                return;
            }
            refreshTimer?.Stop();
        }

        /// <summary>
        /// 窗口被激活时要执行的行为
        /// </summary>
        /// <param name="e"></param>
        protected override void OnComponentActived(RoutedEventArgs e)
        {
            base.OnComponentActived(e);
            if (!EnableActiveAndDeactive)
            {
                return;
            }
            // Activation restarts the timer with a full interval rather than resuming the previous
            // countdown.
            StartRefreshTimer();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            //将订阅的事件注销
            if (infoListBox != null)
            {
                // Detaches the handler attached in InitControls; the null check covers a template
                // whose ListBox was never found.
                infoListBox.PreviewMouseLeftButtonDown -= OnListBoxItemClick;
            }
            refreshTimer?.Stop();
            detailWindow?.Dispose();
            infoList.Clear();
            TORREBEX.WPF.Core.UcfContext.EventAggregator.Unsubscribe(this);
            // Removes the reconnect handler added in InitControls so the adapter no longer calls
            // into this control.
            QuaberixContext.QuoteAdapter.OnConnected -= QuoteAdapter_OnConnected;
        }

        #endregion
        /// <summary>
        /// Runs on the thread pool via Task.Run and reads ProdCode and MarketCode at the moment it
        /// runs.
        /// </summary>
        private QuoteSnapshot GetStockInfo()
        {
            return QuaberixContext.QuoteAdapter.GetSnapshot(ProdCode, MarketCode, null);
        }
        /// <summary>
        /// Disposes the shared window and nulls the static field so the next click creates a new
        /// one, then clears the ListBox selection.
        /// </summary>
        private void OnDetailClosed(object sender, EventArgs e)
        {
            detailWindow.Dispose();
            detailWindow = null;
            infoListBox.SelectedIndex = -1;
        }
        /// <summary>
        /// Runs on the thread pool with the codes current when it executes; RefreshNews discards
        /// the result if those codes differ from the ones it captured.
        /// </summary>
        private INewsList GetNewsList()
        {
            return QuaberixContext.InformationAdapter.GetNewsList(ProdCode, MarketCode, 1, 100);
        }
    }
}
