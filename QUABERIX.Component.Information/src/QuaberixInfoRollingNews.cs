/*
 * Shows a self-refreshing list of market news headlines in a templated WPF control and opens a
 * detail window when a row is clicked. When content initializes, LoadView binds the named ListBox
 * in the template to an observable collection. InitOnLoad then fetches the first page for the
 * category chosen by InfoMarketType and starts a DispatcherTimer. Activation, deactivation and a
 * quote-server connection restart or stop that cycle. Each fetch runs the adapter call on a worker
 * thread and rebuilds the collection on the UI thread after the await. A click raises the bubbling
 * InfoClicked event first, and opens or reuses one detail window shared by all instances only if
 * no handler marks the event handled.
 */
#region using

using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Information;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.ThemesManager.Common;
using QUABERIX.Core;
using QUABERIX.Common.Models;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

#endregion

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// IUV资讯滚动组件
    /// </summary>
    public class QuaberixInfoRollingNews : QUABERIX.Core.ComponentBase, IDisposable
    {
        #region 私有属性

        /// <summary>
        /// Channel列表更新定时器
        /// </summary>
        private DispatcherTimer _refreshTimer;

        /// <summary>
        /// 资讯列表项
        /// </summary>
        private ObservableCollection<InformationModel> _itemObservableCollection;

        /// <summary>
        /// 资讯列表
        /// </summary>
        private ListBox _listBoxControl;

        /// <summary>
        /// listbox模板中的ScrollViewer的Presenter项
        /// </summary>
        private ScrollContentPresenter _scrollView;

        /// <summary>
        /// 公共弹出窗启动
        /// </summary>
        private static InformationDetailWnd dialog = null;
        #region
        /// <summary>
        /// Base address for news pages, read from the information adapter in LoadView. When it is
        /// empty, a click opens a fixed page built from the item ID. It is also the prefix of the
        /// URL built for every non-external item.
        /// </summary>
        string InfoHref;
        /// <summary>
        /// Skin name written into the query string of internally built item URLs, set once in
        /// LoadView from the current theme.
        /// </summary>
        String skinName;
        #endregion
        #endregion

        #region 公共属性

        /// <summary>
        /// 获取或设置记录是否可以激活
        /// </summary>
        public static DependencyProperty EnableActiveAndDeActiveProperty = DependencyProperty.Register
            ("EnableActiveAndDeactive", typeof(bool), typeof(QuaberixInfoRollingNews), new PropertyMetadata(true));
        /// <summary>
        /// 获取或设置记录是否可以激活
        /// </summary>
        public bool EnableActiveAndDeactive
        {
            // When this is false, the activation and deactivation overrides leave the refresh
            // timer untouched, and only the IsActived check in the tick handler gates refreshes.
            get => (bool)GetValue(EnableActiveAndDeActiveProperty);
            set => SetValue(EnableActiveAndDeActiveProperty, value);
        }

        /// <summary>
        /// 行高
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty =
           DependencyProperty.Register("ItemHeight", typeof(double), typeof(QuaberixInfoRollingNews), new PropertyMetadata(24.0));

        /// <summary>
        /// 标题栏前景色
        /// </summary>
        public static readonly DependencyProperty TitleForegroundProperty =
            DependencyProperty.Register("TitleForeground", typeof(SolidColorBrush), typeof(QuaberixInfoRollingNews),
                new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xA3, 0xA3, 0xA3))));

        /// <summary>
        /// 标题栏背景色
        /// </summary>
        public static readonly DependencyProperty TitleBackgroundProperty =
                    DependencyProperty.Register("TitleBackground", typeof(SolidColorBrush), typeof(QuaberixInfoRollingNews),
                        new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x27))));

        /// <summary>
        /// 行选中时背景色
        /// </summary>
        public static readonly DependencyProperty ItemSelectedBackgroundProperty =
                    DependencyProperty.Register("ItemSelectedBackground", typeof(SolidColorBrush), typeof(QuaberixInfoRollingNews),
                        new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x1F, 0x38, 0x59))));

        /// <summary>
        /// 行鼠标覆盖时背景色
        /// </summary>
        public static readonly DependencyProperty ItemMouseOverBackgroundProperty =
                            DependencyProperty.Register("ItemMouseOverBackground", typeof(SolidColorBrush), typeof(QuaberixInfoRollingNews),
                                new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x11, 0x24, 0x37))));

        /// <summary>
        /// 行鼠标来源色
        /// </summary>
        public static readonly DependencyProperty SourceForegroundProperty =
                            DependencyProperty.Register("SourceForeground", typeof(SolidColorBrush), typeof(QuaberixInfoRollingNews),
                                new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xA3, 0xA3, 0xA3))));

        /// <summary>
        /// 刷新间隔秒数
        /// </summary>
        public static readonly DependencyProperty RefreshIntervalProperty =
           DependencyProperty.Register("RefreshInterval", typeof(int), typeof(QuaberixInfoRollingNews), new PropertyMetadata(1));

        /// <summary>
        /// 请求数量
        /// </summary>
        public static readonly DependencyProperty RequestCountProperty =
                   DependencyProperty.Register("RequestCount", typeof(int), typeof(QuaberixInfoRollingNews), new PropertyMetadata(50));

        /// <summary>
        /// 显示标题栏
        /// </summary>
        public static readonly DependencyProperty ShowTitleProperty =
                    DependencyProperty.Register("ShowTitle", typeof(Visibility), typeof(QuaberixInfoRollingNews), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// 资讯市场
        /// </summary>
        public static readonly DependencyProperty InfoMarketTypeProperty =
                           DependencyProperty.Register("InfoMarketType", typeof(InfoMarketType), typeof(QuaberixInfoRollingNews), new PropertyMetadata(InfoMarketType.HS));

        /// <summary>
        /// 日期格式
        /// </summary>
        public static readonly DependencyProperty DateFormatProperty =
           DependencyProperty.Register("DateFormat", typeof(string), typeof(QuaberixInfoRollingNews), new PropertyMetadata("MM-dd"));

        /// <summary>
        /// 时间格式
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty =
          DependencyProperty.Register("TimeFormat", typeof(string), typeof(QuaberixInfoRollingNews), new PropertyMetadata("HH:mm:ss"));

        /// <summary>
        /// 是否显示资讯类别
        /// </summary>
        public static readonly DependencyProperty IsShowInfoTypeProperty =
         DependencyProperty.Register("IsShowInfoType", typeof(bool), typeof(QuaberixInfoRollingNews), new PropertyMetadata(false));

        /// <summary>
        /// 资讯来源为空时显示字符串
        /// </summary>
        public static readonly DependencyProperty NullDisplayStringProperty =
        DependencyProperty.Register("NullDisplayString", typeof(string), typeof(QuaberixInfoRollingNews), new PropertyMetadata("——"));

        /// <summary>
        /// 行高
        /// </summary>
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        /// <summary>
        /// 显示标题栏
        /// </summary>
        [Description("是否显示标题行")]
        public Visibility ShowTitle
        {
            get { return (Visibility)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }

        /// <summary>
        /// 标题前景色
        /// </summary>
        [Description("标题前景色")]
        public SolidColorBrush TitleForeground
        {
            get { return (SolidColorBrush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        /// <summary>
        /// 标题背景色
        /// </summary>
        [Description("标题背景色")]
        public SolidColorBrush TitleBackground
        {
            get { return (SolidColorBrush)GetValue(TitleBackgroundProperty); }
            set { SetValue(TitleBackgroundProperty, value); }
        }

        /// <summary>
        /// 选中背景色
        /// </summary>
        [Description("选中背景色")]
        public SolidColorBrush ItemSelectedBackground
        {
            get { return (SolidColorBrush)GetValue(ItemSelectedBackgroundProperty); }
            set { SetValue(ItemSelectedBackgroundProperty, value); }
        }

        /// <summary>
        /// 鼠标移入背景色
        /// </summary>
        [Description("鼠标移入背景色")]
        public SolidColorBrush ItemMouseOverBackground
        {
            get { return (SolidColorBrush)GetValue(ItemMouseOverBackgroundProperty); }
            set { SetValue(ItemMouseOverBackgroundProperty, value); }
        }

        /// <summary>
        /// 来源前景色
        /// </summary>
        [Description("来源前景色")]
        public SolidColorBrush SourceForeground
        {
            get { return (SolidColorBrush)GetValue(SourceForegroundProperty); }
            set { SetValue(SourceForegroundProperty, value); }
        }

        /// <summary>
        /// 定时刷新间隔
        /// </summary>
        [Description("定时刷新间隔")]
        public int RefreshInterval
        {
            // The timer reads this value as minutes, not seconds: the default 1 gives one tick
            // every 60 seconds. Zero or a negative value stops the timer.
            get { return (int)GetValue(RefreshIntervalProperty); }
            set { SetValue(RefreshIntervalProperty, value); }
        }

        /// <summary>
        /// 请求数量
        /// </summary>
        public int RequestCount
        {
            // Passed as the page size with page number 1, so each refresh asks for the newest
            // RequestCount items (50 by default).
            get { return (int)GetValue(RequestCountProperty); }
            set { SetValue(RequestCountProperty, value); }
        }

        /// <summary>
        /// 资讯市场
        /// </summary>
        [Description("资讯市场")]
        public InfoMarketType InfoMarketType
        {
            // RefreshData maps this value to the category code sent to the adapter. A value it
            // does not list requests nothing.
            get { return (InfoMarketType)GetValue(InfoMarketTypeProperty); }
            set { SetValue(InfoMarketTypeProperty, value); }
        }

        /// <summary>
        /// 日期格式
        /// </summary>
        [Description("日期格式")]
        public string DateFormat
        {
            // Used for items not published today. Items dated today use TimeFormat instead.
            get { return (string)GetValue(DateFormatProperty); }
            set { SetValue(DateFormatProperty, value); }
        }

        /// <summary>
        /// 时间格式
        /// </summary>
        [Description("时间格式")]
        public string TimeFormat
        {
            get { return (string)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }

        /// <summary>
        /// 是否显示资讯类别
        /// </summary>
        [Description("是否显示资讯类别")]
        public bool IsShowInfoType
        {
            get { return (bool)GetValue(IsShowInfoTypeProperty); }
            set { SetValue(IsShowInfoTypeProperty, value); }
        }

        /// <summary>
        /// 资讯来源为空时显示字符串
        /// </summary>
        [Description("资讯来源为空时显示字符串")]
        public string NullDisplayString
        {
            // Shown in the source column when an item's Media is null or empty. The tooltip still
            // gets the raw Media value.
            get { return (string)GetValue(NullDisplayStringProperty); }
            set { SetValue(NullDisplayStringProperty, value); }
        }
        #endregion

        #region 事件处理

        /// <summary>
        /// 资讯列表单击事件
        /// </summary>
        [Description("新闻列表单击事件")]
        public event QuaberixInfoDetailEventHandler InfoClicked
        {
            add { this.AddHandler(InfoClickedEvent, value); }
            remove { this.RemoveHandler(InfoClickedEvent, value); }
        }

        /// <summary>
        /// Bubbling routed event raised before the detail window opens. A handler that sets Handled
        /// suppresses both the window and the behaviour record.
        /// </summary>
        public static readonly RoutedEvent InfoClickedEvent =
            EventManager.RegisterRoutedEvent("InfoClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixInfoRollingNews));

        /// <summary>
        /// 资讯列表单击事件
        /// </summary>
        protected virtual void OnInfoClicked(QuaberixInfoDetailEventArgs args)
        {
            this.RaiseEvent(args);
        }


        #endregion

        #region 构造函数

        /// <summary>
        /// Points the default style key at this type so the theme's template for this control is
        /// applied. It also replaces the inherited Background and Foreground defaults with dark
        /// brushes.
        /// </summary>
        static QuaberixInfoRollingNews()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixInfoRollingNews), new FrameworkPropertyMetadata(typeof(QuaberixInfoRollingNews)));
            BackgroundProperty.OverrideMetadata(typeof(QuaberixInfoRollingNews), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x1C, 0x1C, 0x1E))));
            ForegroundProperty.OverrideMetadata(typeof(QuaberixInfoRollingNews), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xE1, 0xE1, 0xE1))));
        }

        public QuaberixInfoRollingNews()
        {
            // The collection is created before the design-mode check, so it exists in every mode.
            // Refreshes and Dispose rely on it being non-null even when the template parts are
            // never found.
            this._itemObservableCollection = new ObservableCollection<InformationModel>();
            InfoHref = string.Empty;
            skinName = string.Empty;
            // In the designer the constructor returns here, so no event aggregator subscription is
            // made.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            UcfContext.EventAggregator.Subscribe(this, null);
        }

        #endregion

        #region 方法

        /// <summary>
        /// 组件内容初始化事件
        /// </summary>
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);
            // LoadView must run before InitOnLoad. The first fetch builds item URLs from InfoHref
            // and skinName, which LoadView sets, and it fills the collection LoadView binds to the
            // list.
            LoadView();
            InitOnLoad();
        }

        /// <summary>
        /// 加载View
        /// </summary>
        private void LoadView()
        {
            // Both parts are looked up by name in the applied template. If either is missing the
            // method returns early: the list stays unbound, clicks are not handled, InfoHref stays
            // empty and no connection handler is added, though InitOnLoad still fills the unbound
            // collection.
            _listBoxControl = this.FindFirstVisualChild<ListBox>("newsList");
            _scrollView = this.FindFirstVisualChild<ScrollContentPresenter>("ScrollView");

            if (_listBoxControl == null || _scrollView == null)
                return;

            _listBoxControl.ItemsSource = _itemObservableCollection;
            _listBoxControl.PreviewMouseLeftButtonDown += _listBoxControl_PreviewMouseLeftButtonDown;

            // Sizes rows from the presenter's current height. If layout has not run yet and
            // ActualHeight is 0, the count becomes 1 and ItemHeight 0 until OnRenderSizeChanged
            // recomputes it.
            ReLocationViews(this._scrollView.ActualHeight);
            // The null-conditional call leaves InfoHref null when no information adapter exists.
            // The click handler then uses the fixed URL, and internal item URLs start with an
            // empty prefix.
            InfoHref = QuaberixContext.InformationAdapter?.GetNewsWebAddr();
            // The skin named 默认 maps to "default". Every other skin maps to "NEWBLUE".
            skinName = ThemeManager.Instance.CurrentSkin == "默认" ? "default" : "NEWBLUE";
            // Each later server connection re-runs InitOnLoad through this handler. Dispose
            // removes the subscription.
            QuaberixContext.QuoteAdapter.OnConnected += QuaberixInfoRollingNews_OnConnected;

        }

        private void _listBoxControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the deepest element hit, such as text inside a row.
            // ContainerFromElement walks up to the ListBoxItem holding it, so clicks on empty
            // space or the scrollbar yield null and are ignored.
            DependencyObject source = e.OriginalSource as DependencyObject;
            if (source == null)
                return;

            ListBoxItem item = ItemsControl.ContainerFromElement(_listBoxControl, source) as ListBoxItem;

            if (item == null)
                return;

            InformationModel data = item.Content as InformationModel;
            if (data == null)
                return;
            //加载资讯页面
            string url = string.Format("http://finance.newsdesk.example/kuaixunLive/index.html#kx/{0}", data.ID);
            // The fixed URL built from the item ID is the fallback. When a news base address is
            // known, the item's own URL, composed in RefrashMarketNewsList, replaces it. Only the
            // window receives the URL; the event args carry the item and title.
            if (!string.IsNullOrEmpty(InfoHref))
            {
                url = data.URL;
            }
            string title = "资讯详情";
            QuaberixInfoDetailEventArgs args = new QuaberixInfoDetailEventArgs(data, title, InfoClickedEvent);

            OnInfoClicked(args);

            // Lets a host that handled InfoClicked take over the click entirely.
            if (args.Handled)
                return;
            // The window is held in a static field, so one window serves every instance. The first
            // click creates it, owned by the containing window. Later clicks load the new page
            // into the same window and show it again until its Closed handler clears the field.
            if (dialog == null)
            {
                dialog = new InformationDetailWnd(url, title);

                dialog.Owner = Window.GetWindow(this);
                dialog.Closed += new EventHandler(m_dialog_Closed);
                dialog.Show();
            }
            else
            {
                dialog.OpenPage(url, title);
                dialog.Show();
            }

            // Records the click for behaviour analysis. Without a module name only the headline is
            // logged; with one, the module name is logged as "MenuBar" alongside it. Null titles
            // are logged as empty strings.
            BehaviorInfo behaviorInfo = BehaviorProperties.GetBehaviorInfo(this);
            if (behaviorInfo != null)
            {
                if (string.IsNullOrEmpty(behaviorInfo.MoudleName))
                {
                    QuaberixContext.BehaviorAnalysisManager.ReocrdBehaviorInfosByDependencyObject(this, BehaviorOperationEnum.Other,
                    new KeyValuePair<string, object>("Info", data.Title ?? ""));
                }
                else
                {
                    QuaberixContext.BehaviorAnalysisManager.ReocrdBehaviorInfosByDependencyObject(this, BehaviorOperationEnum.Other,
                        new KeyValuePair<string, object>("MenuBar", behaviorInfo.MoudleName ?? ""),
                        new KeyValuePair<string, object>("Info", data.Title ?? ""));
                }
            }
        }

        /// <summary>
        /// 行情服务器状态改变委托方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="info"></param>
        /// <param name="status"></param>
        private void QuaberixInfoRollingNews_OnConnected(object sender, ServerInfo info, SessionStatus status)
        {
            // The connection callback may arrive off the UI thread. BeginInvoke queues the reload
            // on the dispatcher because InitOnLoad touches dependency properties, the bound
            // collection and the DispatcherTimer.
            this.Dispatcher.BeginInvoke(ConnectedEventHanler);
        }

        /// <summary>
        /// 重新定位内容
        /// </summary>
        /// <param name="containerHeight"></param>
        private void ReLocationViews(double containerHeight)
        {
            // The row count is the container height divided by a nominal 26-pixel row, rounded to
            // a whole number, and ItemHeight then stretches rows so that count fills the height
            // exactly. Example: 250 / 26 = 9.6, rounded to 10 rows of 25 pixels each. A height
            // under 13 is treated as a single row.
            int count = Math.Max(1, Convert.ToInt32(Math.Round(containerHeight / 26d)));
            ItemHeight = containerHeight / count;
        }

        /// <summary>
        /// 刷新定时器
        /// </summary>
        private void RefreshTimerFunc()
        {
            // The timer is created lazily once, with its Tick handler attached a single time.
            // Later calls only stop it, reset the interval and start it again.
            if (RefreshInterval > 0)
            {
                if (_refreshTimer == null)
                {
                    _refreshTimer = new DispatcherTimer();
                    _refreshTimer.Tick += _refreshTimer_Tick;
                }
                // Stopping before Start restarts the countdown, so each call pushes the next tick
                // a full interval away, even if the interval is unchanged.
                _refreshTimer.Stop();
                _refreshTimer.Interval = TimeSpan.FromMinutes(RefreshInterval);
                _refreshTimer.Start();
            }
            else
            {
                _refreshTimer?.Stop();
            }
        }

        /// <summary>
        /// 刷新定时功能到点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _refreshTimer_Tick(object sender, EventArgs e)
        {
            // Skips refreshes while the component is inactive. This matters when
            // EnableActiveAndDeactive is false, since deactivation then does not stop the timer.
            if (!IsActived)
                return;
            // Passes true so that an empty response keeps the headlines already shown.
            RefreshData(true);
        }

        /// <summary>
        /// 请求资讯列表
        /// </summary>
        /// <param name="isTimerRefresh"></param>
        private void RefreshData(bool isTimerRefresh = false)
        {
            #region  对应市场代码的请求代码

            // Each listed market value sends its own category code.
            if (InfoMarketType == InfoMarketType.HS)
            {
                //沪深市场
                RefrashMarketNewsList(ConstValue.Base_SGMarketCategoryCode, isTimerRefresh);
            }
            else if (InfoMarketType.HK == InfoMarketType)
            {
                //港股市场
                RefrashMarketNewsList(ConstValue.Base_GGMarketCategoryCode, isTimerRefresh);
            }
            else if (InfoMarketType.Fund == InfoMarketType)
            {
                //基金市场
                RefrashMarketNewsList(ConstValue.Base_XSSFCategoryCode, isTimerRefresh);
            }
            else if (InfoMarketType.OnShoreRMB == InfoMarketType)
            {
                //在岸人民币市场
                RefrashMarketNewsList(ConstValue.Base_OnShoreRMBCategoryCode, isTimerRefresh);
            }
            else if (InfoMarketType.RMBFX == InfoMarketType)
            {
                //人民币外汇市场
                RefrashMarketNewsList(ConstValue.Base_RMBFXCategoryCodeEX, isTimerRefresh);
            }
            else if (InfoMarketType.Bond == InfoMarketType)
            {
                //Bond 次级债
                RefrashMarketNewsList(ConstValue.Base_Bond, isTimerRefresh);

            }
            else if (InfoMarketType.Future == InfoMarketType)
            {
                //期货市场
                RefrashMarketNewsList(ConstValue.Base_Future, isTimerRefresh);
            }
            else if (InfoMarketType.Global == InfoMarketType)
            {
                //全球市场
                RefrashMarketNewsList(ConstValue.Base_Global, isTimerRefresh);
            }
            else if (InfoMarketType.GlbalFuture == InfoMarketType)
            {
                //滚动资讯-全球期货市场(添加市场代码)
                RefrashMarketNewsList(ConstValue.Base_GlobalFuture, isTimerRefresh);
            }
            else if (InfoMarketType.FXFuture == InfoMarketType)
            {
                //滚动资讯-外汇期货市场(添加市场代码)
                RefrashMarketNewsList(ConstValue.Base_FXFutureEX, isTimerRefresh);
            }
            else if (InfoMarketType.OffShoreRMB == InfoMarketType)
            {
                //滚动资讯-离岸人民币市场(添加市场代码)
                RefrashMarketNewsList(ConstValue.Base_OffShoreRMB, isTimerRefresh);
            }
            // FXNews, CentralBank and Macro are matched in a second chain, evaluated after the
            // first chain whatever its result.
            if (InfoMarketType.FXNews == InfoMarketType)
            {
                //滚动资讯-外汇要闻资讯(添加市场代码)
                RefrashMarketNewsList(ConstValue.Base_FXNews, isTimerRefresh);

            }
            else if (InfoMarketType.CentralBank == InfoMarketType)
            {
                //滚动资讯-央行动态资讯(添加市场代码)
                RefrashMarketNewsList(ConstValue.Base_CentralBankEX, isTimerRefresh);
            }
            else if (InfoMarketType.Macro == InfoMarketType)
            {
                //滚动资讯-全球财经要闻资讯(添加市场代码)
                RefrashMarketNewsList(ConstValue.Base_MacroEX, isTimerRefresh);
            }
            #endregion

        }

        /// <summary>
        /// 刷新市场资讯列表
        /// </summary>
        /// <param name="categoryCode"></param>
        /// <param name="isTimerRefresh"></param>
        private async void RefrashMarketNewsList(string categoryCode, bool isTimerRefresh)
        {
            try
            {
                // Without an information adapter the failure is logged and the list is left
                // unchanged.
                if (QuaberixContext.InformationAdapter == null)
                {
                    QuoteAdapterLogger.Logger.LogError("行情接口实例对像为空,资讯列表刷新失败", "资讯刷新");
                    return;
                }

                // RequestCount is read here on the UI thread because a dependency property cannot
                // be read from the worker thread. The lambda uses only this local and the category
                // code string.
                int count = RequestCount;
                //获取数据
                INewsList data = await Task<INewsList>.Run(() => QuaberixContext.InformationAdapter.GetMarketNewsList(categoryCode, 1, count));
                //处理数据
                if (data == null || data.Data == null || data.Data.Count == 0)
                {
                    // A timer refresh that returns nothing keeps the old headlines. An initial or
                    // reconnect refresh clears the list instead.
                    if (isTimerRefresh)
                        return;

                    _itemObservableCollection.Clear();
                    return;
                }
                // The list is replaced wholesale each time, keeping the adapter's order. This code
                // runs after the await on the UI thread, where the bound collection must be
                // changed.
                _itemObservableCollection.Clear();
                foreach (INewsItem Item in data.Data)
                {
                    // Date example with the defaults: an item published today at 09:30:15 shows
                    // "09:30:15", while one from 5 March shows "03-05". External items keep their
                    // own URL. The others use InfoHref, then the skin name as placeholder 2 and
                    // the news ID as placeholder 1.
                    _itemObservableCollection.Add(new InformationModel()
                    {
                        Date = Item.PublishDate.Date == DateTime.Today ? Item.PublishDate.ToString(this.TimeFormat) : Item.PublishDate.ToString(this.DateFormat),
                        Title = Item.InfoTitle,
                        ID = Item.NewsId,
                        Source = string.IsNullOrEmpty(Item.Media) ? this.NullDisplayString : Item.Media,
                        SourceToolTip = Item.Media,
                        URL = Item.External ? Item.URL : string.Format("{0}/M_Page/infoMation.html?skin={2}#kx/{1}", this.InfoHref, Item.NewsId, this.skinName)
                    });
                }
            }
            catch (Exception ex)
            {
                // Because the method is async void, an escaping exception would reach the
                // dispatcher. Here it is logged instead, leaving the list as it was, or partly
                // refilled if the loop failed midway.
                QuoteAdapterLogger.Logger.LogException(ex, "资讯刷新，刷新资讯失败！", TORREBEX.Log.HSLogFormat.Title | TORREBEX.Log.HSLogFormat.Method | TORREBEX.Log.HSLogFormat.Description | TORREBEX.Log.HSLogFormat.Exception);
            }
        }

        #endregion

        #region 事件

        /// <summary>
        /// 组件失效事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnComponentDeactived(RoutedEventArgs e)
        {
            base.OnComponentDeactived(e);

            // Base handling runs first. The timer is stopped only when activation handling is
            // enabled.
            if (!EnableActiveAndDeactive)
                return;
            this._refreshTimer?.Stop();
        }

        /// <summary>
        /// 组件激活事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnComponentActived(RoutedEventArgs e)
        {
            base.OnComponentActived(e);

            if (!EnableActiveAndDeactive)
                return;
            // Activation restarts the timer but fetches nothing immediately, so new data arrives
            // one interval after activation.
            RefreshTimerFunc();
        }

        /// <summary>
        /// 控件大小改变事件
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The presenter is null before LoadView or when the template part was not found, and
            // then resizing does not touch ItemHeight.
            if (this._scrollView != null)
                ReLocationViews(this._scrollView.ActualHeight);
        }

        /// <summary>
        /// 初始化加载数据
        /// </summary>
        private void InitOnLoad()
        {
            // The fetch returns at its first await, so the timer starts right away while data is
            // still loading.
            RefreshData();
            RefreshTimerFunc();
        }

        /// <summary>
        /// 释放相应资讯
        /// </summary>
        public void Dispose()
        {
            if (_listBoxControl != null)
            {
                // Unhooks the click handler added in LoadView. The list box is null if the
                // template part was never found.
                _listBoxControl.PreviewMouseLeftButtonDown -= _listBoxControl_PreviewMouseLeftButtonDown;

            }
            _refreshTimer?.Stop();
            dialog?.Dispose();



            // Clearing the collection empties the bound list immediately.
            _itemObservableCollection.Clear();
            UcfContext.EventAggregator.Unsubscribe(this);

            // Removes the connection handler added in LoadView, so server reconnects no longer
            // reload this instance.
            QuaberixContext.QuoteAdapter.OnConnected -= QuaberixInfoRollingNews_OnConnected;

        }
        /// <summary>
        /// 置空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_dialog_Closed(object sender, EventArgs e)
        {
            // Disposes the closed window and clears the shared field, so the next click creates a
            // new window. The selection reset applies to the instance whose click created the
            // window, because that instance registered this handler.
            dialog.Dispose();
            dialog = null;
            _listBoxControl.SelectedIndex = -1;
        }

        /// <summary>
        /// 行情加载事件
        /// </summary>
        private void ConnectedEventHanler()
        {
            // Runs as a non-timer refresh, so an empty result clears the list. It also restarts
            // the timer with the current interval.
            InitOnLoad();


        }

        #endregion
    }
}
