/*
 * Shows a scrolling list of bond calendar entries, fetched page by page from the information
 * adapter on a background task and added to an observable collection that feeds the templated list
 * box. A page holding exactly PageSize rows moves the page counter forward; a shorter page marks
 * the end of the data. The next page is requested when the user wheels to the bottom or moves the
 * keyboard selection near the end. A dispatcher timer clears the list and reloads from page one
 * every RefreshInterval minutes while the component is active. Template parts must be found before
 * loading starts, and Dispose detaches the handlers and subscriptions added along the way.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Core;

namespace QUABERIX.Component.Information
{
    public class QuaberixInfoBondCalendar : ComponentBase, IDisposable
    {
        /// <summary>
        /// Registers EnableActiveAndDeactive with a default of true, and overrides the default
        /// style key so the theme style supplies the template that holds PART_ListBox and
        /// PART_ScrollViewer.
        /// </summary>
        static QuaberixInfoBondCalendar()
        {
            EnableActiveAndDeActiveProperty = DependencyProperty.Register(
                nameof(EnableActiveAndDeactive), typeof(bool), typeof(QuaberixInfoBondCalendar), new PropertyMetadata(true));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixInfoBondCalendar),
                new FrameworkPropertyMetadata(typeof(QuaberixInfoBondCalendar)));
            BackgroundProperty.OverrideMetadata(typeof(QuaberixInfoBondCalendar),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x1c, 0x1c, 0x1e))));
            ForegroundProperty.OverrideMetadata(typeof(QuaberixInfoBondCalendar),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xe1, 0xe1, 0xe1))));
        }
        /// <summary>
        /// Not readonly, because the static constructor assigns it instead of a field initializer.
        /// </summary>
        public static DependencyProperty EnableActiveAndDeActiveProperty;

        /// <summary>
        /// When false, activation and deactivation leave the refresh timer as it is.
        /// </summary>
        public bool EnableActiveAndDeactive
        {
            get { return (bool)GetValue(EnableActiveAndDeActiveProperty); }
            set { SetValue(EnableActiveAndDeActiveProperty, value); }
        }

        /// <summary>
        /// The default of 24 holds only until SetItemHeight runs against a measured viewport.
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register(nameof(ItemHeight), typeof(double), typeof(QuaberixInfoBondCalendar),
                new PropertyMetadata(24d));

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }


        public static readonly DependencyProperty TitleForegroundProperty =
            DependencyProperty.Register("TitleForeground", typeof(SolidColorBrush), typeof(QuaberixInfoBondCalendar),
                new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xa3, 0xa3, 0xa3))));

        [Description("标题前景色")]
        public SolidColorBrush TitleForeground
        {
            get { return (SolidColorBrush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        public static readonly DependencyProperty TitleBackgroundProperty =
            DependencyProperty.Register("TitleBackground", typeof(SolidColorBrush), typeof(QuaberixInfoBondCalendar),
                new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x27))));

        [Description("标题背景色")]
        public SolidColorBrush TitleBackground
        {
            get { return (SolidColorBrush)GetValue(TitleBackgroundProperty); }
            set { SetValue(TitleBackgroundProperty, value); }
        }

        public static readonly DependencyProperty ItemSelectedBackgroundProperty =
            DependencyProperty.Register("ItemSelectedBackground", typeof(SolidColorBrush), typeof(QuaberixInfoBondCalendar),
                new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x1f, 0x38, 0x59))));

        [Description("选中背景色")]
        public SolidColorBrush ItemSelectedBackground
        {
            get { return (SolidColorBrush)GetValue(ItemSelectedBackgroundProperty); }
            set { SetValue(ItemSelectedBackgroundProperty, value); }
        }

        public static readonly DependencyProperty ItemMouseOverBackgroundProperty =
            DependencyProperty.Register("ItemMouseOverBackground", typeof(SolidColorBrush), typeof(QuaberixInfoBondCalendar),
                new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x11, 0x24, 0x37))));

        [Description("鼠标移入背景色")]
        public SolidColorBrush ItemMouseOverBackground
        {
            get { return (SolidColorBrush)GetValue(ItemMouseOverBackgroundProperty); }
            set { SetValue(ItemMouseOverBackgroundProperty, value); }
        }

        public static readonly DependencyProperty SourceForegroundProperty =
            DependencyProperty.Register("SourceForeground", typeof(SolidColorBrush), typeof(QuaberixInfoBondCalendar),
                new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xa3, 0xa3, 0xa3))));

        [Description("来源前景色")]
        public SolidColorBrush SourceForeground
        {
            get { return (SolidColorBrush)GetValue(SourceForegroundProperty); }
            set { SetValue(SourceForegroundProperty, value); }
        }

        public static readonly DependencyProperty ShowTitleProperty =
            DependencyProperty.Register("ShowTitle", typeof(Visibility), typeof(QuaberixInfoBondCalendar),
                new PropertyMetadata(Visibility.Visible));

        [Description("是否显示标题行")]
        public Visibility ShowTitle
        {
            get { return (Visibility)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }

        /// <summary>
        /// Applied once, when a row is built; rows already in the list keep the date string they
        /// were given.
        /// </summary>
        public static readonly DependencyProperty DateFormatProperty =
            DependencyProperty.Register("DateFormat", typeof(string), typeof(QuaberixInfoBondCalendar),
                new PropertyMetadata("MM-dd"));

        [Description("日期格式")]
        public string DateFormat
        {
            get { return (string)GetValue(DateFormatProperty); }
            set { SetValue(DateFormatProperty, value); }
        }

        /// <summary>
        /// Also decides paging: a returned page of exactly this many rows is taken to mean more
        /// rows may follow.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register(nameof(PageSize), typeof(int), typeof(QuaberixInfoBondCalendar),
                new PropertyMetadata(200));

        [Description("单次获取数据上限")]
        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        /// <summary>
        /// Measured in minutes; zero or a negative value stops the timer instead of starting it.
        /// </summary>
        public static readonly DependencyProperty RefreshIntervalProperty =
            DependencyProperty.Register(nameof(RefreshInterval), typeof(int), typeof(QuaberixInfoBondCalendar),
                new PropertyMetadata(1));

        [Description("定时刷新间隔")]
        public int RefreshInterval
        {
            get { return (int)GetValue(RefreshIntervalProperty); }
            set { SetValue(RefreshIntervalProperty, value); }
        }

        /// <summary>
        /// Created on first use in ResetRefreshTimmer and reused after that.
        /// </summary>
        private DispatcherTimer _refreshTimmer;
        private ObservableCollection<InfoCalendarModel> _itemsSource;
        private ListBox _listBox;
        private ScrollContentPresenter _scrollViewer;
        private ScrollBar _scrollBar;

        /// <summary>
        /// One-based number of the next page to request; the refresh tick resets it to 1.
        /// </summary>
        private int _pageIndex;
        /// <summary>
        /// Set to false after a short page, which stops wheel and key loading until the next
        /// refresh tick.
        /// </summary>
        private bool _isHasMore;
        private bool _loading;

        /// <summary>
        /// Closed while a fetch is in flight, so a second call to LoadNewDataAsync returns without
        /// sending another request.
        /// </summary>
        private bool _canLoadMore = true;

        public QuaberixInfoBondCalendar()
        {
            _itemsSource = new ObservableCollection<InfoCalendarModel>();

            _pageIndex = 1;
            _isHasMore = true;
            _canLoadMore = true;

            // In the designer, no event aggregator subscription is made.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            UcfContext.EventAggregator.Subscribe(this);
        }

        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            // Parts are found first so the collection is bound to the list box before the first
            // page arrives.
            FindChildControl();

            ResetRefreshTimmer();
            LoadNewDataAsync();
        }

        private void FindChildControl()
        {
            _listBox = this.FindFirstVisualChild<ListBox>("PART_ListBox");

            if (_listBox == null)
            {
                // A template without this part fails here, at content initialization.
                throw new ArgumentNullException("PART_ListBox", "QuaberixInfoBondCalendar的模板中没有定义‘PART_ListBox’");
            }

            _listBox.ItemsSource = _itemsSource;

            // The first ScrollBar in the visual tree, found without a name; it may be null, and
            // both input handlers check for that.
            _scrollBar = this.FindFirstVisualChild<ScrollBar>();
            _scrollViewer = this.FindFirstVisualChild<ScrollContentPresenter>("PART_ScrollViewer");
            if (_scrollViewer == null)
            {
                throw new ArgumentNullException("PART_ScrollViewer", "QuaberixInfoBondCalendar的模板中没有定义‘PART_ScrollViewer’，无法获得ScrollBar对象");
            }

            _scrollViewer.PreviewMouseWheel += OnPreviewMouseWheel;
            _scrollViewer.PreviewKeyDown += OnPreviewKeyDown;
            SetItemHeight(_scrollViewer.ActualHeight);

            // Removed again in Dispose.
            QuaberixContext.QuoteAdapter.OnConnected += QuoteAdapter_OnConnected;
        }

        private void QuoteAdapter_OnConnected(object sender, Common.Models.ServerInfo serverInfo,
            Common.Models.SessionStatus sessionStatus)
        {
            // The timer and the bound collection belong to the UI thread, so the handler's work is
            // queued on the control's dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ResetRefreshTimmer();
                // After a reconnect the next page is requested if one remains; the existing rows
                // and page counter are kept.
                if (_isHasMore)
                    LoadNewDataAsync();
            }));
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // With no visible scrollbar every row already fits, so wheeling does not load more.
            if (_scrollBar == null || !_scrollBar.IsVisible)
            {
                return;
            }

            if (_loading || !_isHasMore)
                return;

            // A value within one unit of the maximum counts as the bottom; for example, Maximum
            // 500 and Value 499.5 triggers a load.
            if ((_scrollBar.Value).CompareTo(_scrollBar.Maximum - 1) >= 0)
            {
                // Taken before the new page arrives; it is scrolled into view at ContextIdle
                // priority, after pending layout work has run.
                var lastItem = _itemsSource.LastOrDefault();
                _loading = true;
                LoadNewDataAsync();
                _loading = false;
                this._loading = false;

                var dispatcher = Dispatcher;
                if (dispatcher != null)
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _listBox.ScrollIntoView(lastItem);
                    }), DispatcherPriority.ContextIdle);
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only keys that move downward or to the end can trigger loading.
            if (e.Key == Key.Down || e.Key == Key.PageDown || e.Key == Key.End)
            {
                if (_scrollBar == null || !_scrollBar.IsVisible)
                {
                    return;
                }

                if (_loading || !_isHasMore)
                    return;

                // With 100 rows and a ViewportSize of 20, a selected index of 79 or more triggers
                // loading; End triggers it from any position.
                if (_listBox.SelectedIndex >= _itemsSource.Count - 1 - _scrollBar.ViewportSize ||
                    e.Key == Key.End)
                {
                    _loading = true;
                    LoadNewDataAsync();
                    _loading = false;

                    var dispatcher = Dispatcher;
                    if (dispatcher != null)
                        dispatcher.BeginInvoke(new Action(() =>
                        {
                            _listBox.ScrollIntoView(_listBox.SelectedItem);
                        }), DispatcherPriority.ContextIdle);
                }
            }
        }

        private void SetItemHeight(double viewPortHeight)
        {
            // Fits a whole number of rows of about 26 px into the viewport; for example, 300 / 26
            // = 11.54 rounds to 12 rows, giving an ItemHeight of 25.
            int rowCountInPage = Convert.ToInt32(Math.Round(viewPortHeight / 26));
            // A viewport of 13 px or less rounds to zero rows, and ItemHeight keeps its previous
            // value.
            if (rowCountInPage < 1)
                return;
            ItemHeight = viewPortHeight / rowCountInPage;
        }

        /// <summary>
        /// Each call restarts the countdown from a full interval; it is called on content
        /// initialization, on reconnect and on activation.
        /// </summary>
        private void ResetRefreshTimmer()
        {
            if (RefreshInterval > 0)
            {
                if (_refreshTimmer == null)
                {
                    _refreshTimmer = new DispatcherTimer();
                    _refreshTimmer.Tick += RefreshTimmer_Tick;
                }

                _refreshTimmer.Stop();
                _refreshTimmer.Interval = TimeSpan.FromMinutes(RefreshInterval);
                _refreshTimmer.Start();
            }
            else
            {
                _refreshTimmer?.Stop();
            }
        }

        private void RefreshTimmer_Tick(object sender, EventArgs e)
        {
            // Ticks that arrive while the component is not active are skipped and the list is left
            // unchanged.
            if (!IsActived)
            {
                return;
            }

            // A refresh that would overlap a pending fetch waits for the next tick.
            if (!_canLoadMore)
                return;

            // Clears the rows and resets paging so the reload starts again from page one.
            _itemsSource.Clear();
            _pageIndex = 1;
            _isHasMore = true;
            _loading = true;
            LoadNewDataAsync();
            _loading = false;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Before the template parts are found, _scrollViewer is null and the resize is
            // ignored.
            if (_scrollViewer != null)
            {
                SetItemHeight(_scrollViewer.ActualHeight);
            }
        }

        /// <summary>
        /// Declared async void, so any failure has to be caught inside, because callers cannot
        /// await it. Callers run on the UI thread, so the code after the await resumes there and
        /// can add rows to the bound collection.
        /// </summary>
        private async void LoadNewDataAsync()
        {
            try
            {
                if (QuaberixContext.InformationAdapter == null)
                {
                    // Returns before the gate is closed, so a later call can try again.
                    QuoteAdapterLogger.Logger.LogError(@"InformationAdapter尚未初始化成功！", ToString());
                    return;
                }

                int pageSize = this.PageSize;//每页最多返回200

                if (!_canLoadMore)
                    return;
                _canLoadMore = false;

                // The lambda reads _pageIndex when it runs on the thread pool; nothing else
                // changes the counter while the gate is closed.
                var varilable = await Task.Run(() => QuaberixContext.InformationAdapter.GetBondCalendarList(_pageIndex, pageSize));
                // The gate reopens once the fetch returns; a failed fetch reopens it in the catch.
                _canLoadMore = true;
                
                // An empty response leaves the page counter and _isHasMore as they were, so the
                // next trigger asks for the same page again.
                if (varilable == null || varilable.Data == null)
                    return;

                    // With PageSize 200, a page of 200 rows moves the counter to the next page,
                    // while a page of 150 ends paging.
                    if (varilable.Data.Count == pageSize)
                        _pageIndex += 1;
                    else
                        _isHasMore = false;

                    // Each returned item is copied into a display row, with its date formatted by
                    // DateFormat and its Content stored as Info.
                    foreach (var item in varilable.Data)
                    {
                        _itemsSource.Add(new InfoCalendarModel()
                        {
                            Date = item.Date.ToString(DateFormat),
                            ProdCode = item.ProdCode,
                            ProdName = item.ProdName,
                            Info = item.Content,
                            Type = item.Type
                        });
                    }
            }
            catch (Exception ex)
            {
                // The exception is logged and the gate is reopened so that a later trigger can
                // retry.
                QuoteAdapterLogger.Logger.LogException(ex, ToString(), HSLogFormat.TEXT);
                _canLoadMore = true;
            }
        }

        protected override void OnComponentDeactived(RoutedEventArgs e)
        {
            // The base handler always runs first; the check below only controls whether the timer
            // stops.
            base.OnComponentDeactived(e);
            if (!EnableActiveAndDeactive)
                return;

            _refreshTimmer?.Stop();
        }

        protected override void OnComponentActived(RoutedEventArgs e)
        {
            base.OnComponentActived(e);
            if (!EnableActiveAndDeactive)
                return;

            // Restarting on activation begins a full interval, so no refresh runs the moment the
            // component becomes active again.
            ResetRefreshTimmer();
        }

        /// <summary>
        /// Stops the timer, detaches the scroll handlers, clears the rows, then removes the
        /// aggregator subscription and the adapter connection handler added during setup.
        /// </summary>
        public void Dispose()
        {
            _refreshTimmer?.Stop();

            if (_scrollViewer != null)
            {
                _scrollViewer.PreviewMouseWheel -= OnPreviewMouseWheel;
                _scrollViewer.PreviewKeyDown -= OnPreviewKeyDown;
            }

            _itemsSource?.Clear();

            UcfContext.EventAggregator.Unsubscribe(this);

            QuaberixContext.QuoteAdapter.OnConnected -= QuoteAdapter_OnConnected;
        }
    }
}
