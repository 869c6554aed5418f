/*
 * Shows today's economic calendar entries in a templated WPF list whose rows are sized to fill the
 * visible height evenly. When the template content is initialized, the control finds its named
 * ListBox and scroll presenter and binds the list to one observable collection. It then loads data
 * through the information adapter on a worker task and starts a refresh timer counted in minutes.
 * A quote adapter connect reloads the data and restarts the timer, and activation and deactivation
 * start and stop the timer when EnableActiveAndDeactive is true. Dispose stops the timer and
 * detaches from the event aggregator and the connect event.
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
using System.Windows.Threading;

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// 重要经济指标
    /// </summary>
    public class QuaberixInfoEconomicCalendar : ComponentBase, IDisposable
    {
        /// <summary>
        /// 行高度依赖属性
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(QuaberixInfoEconomicCalendar), new PropertyMetadata(24.0));

        /// <summary>
        /// 标题前景色依赖属性
        /// </summary>
        public static readonly DependencyProperty TitleForegroundProperty =
            DependencyProperty.Register("TitleForeground", typeof(SolidColorBrush), typeof(QuaberixInfoEconomicCalendar), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xa3, 0xa3, 0xa3))));

        /// <summary>
        /// 标题背景色依赖属性
        /// </summary>
        public static readonly DependencyProperty TitleBackgroundProperty =
            DependencyProperty.Register("TitleBackground", typeof(SolidColorBrush), typeof(QuaberixInfoEconomicCalendar), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x27))));

        /// <summary>
        /// 选中项背景色依赖属性
        /// </summary>
        public static readonly DependencyProperty ItemSelectedBackgroundProperty =
            DependencyProperty.Register("ItemSelectedBackground", typeof(SolidColorBrush), typeof(QuaberixInfoEconomicCalendar), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x1f, 0x38, 0x59))));

        /// <summary>
        /// 项移入时背景色依赖属性
        /// </summary>
        public static readonly DependencyProperty ItemMouseOverBackgroundProperty =
            DependencyProperty.Register("ItemMouseOverBackground", typeof(SolidColorBrush), typeof(QuaberixInfoEconomicCalendar), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x11, 0x24, 0x37))));

        /// <summary>
        /// 信息来源前景色依赖属性
        /// </summary>
        public static readonly DependencyProperty SourceForegroundProperty =
            DependencyProperty.Register("SourceForeground", typeof(SolidColorBrush), typeof(QuaberixInfoEconomicCalendar), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xa3, 0xa3, 0xa3))));

        /// <summary>
        /// 是否显示标题行依赖属性
        /// </summary>
        public static readonly DependencyProperty ShowTitleProperty =
            DependencyProperty.Register("ShowTitle", typeof(Visibility), typeof(QuaberixInfoEconomicCalendar), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 定时刷新间隔依赖属性
        /// </summary>
        public static readonly DependencyProperty RefreshIntervalProperty =
            DependencyProperty.Register("RefreshInterval", typeof(int), typeof(QuaberixInfoEconomicCalendar), new PropertyMetadata(1));

        /// <summary>
        /// 是否启用活动与不活动处理依赖属性
        /// </summary>
        public static DependencyProperty EnableActiveAndDeActiveProperty =
            DependencyProperty.Register("EnableActiveAndDeactive", typeof(bool), typeof(QuaberixInfoEconomicCalendar), new PropertyMetadata(true));

        /// <summary>
        /// Created once in the constructor and never replaced, so the ListBox binding set in
        /// InitControl stays valid; each reload clears and refills it in place.
        /// </summary>
        private ObservableCollection<InfoEconomicCalendarModel> _infoEconomicCalendarModels;
        /// <summary>
        /// Both template parts are looked up by name after content initialization; they stay null
        /// if the template lacks them, and then no binding or connect handler is set up.
        /// </summary>
        private ListBox _InfoEconomicCalendarList;
        private ScrollContentPresenter _InfoEconomicCalendarListScrollContent;
        /// <summary>
        /// Created lazily by the first InitTimer with a positive interval and reused after that, so
        /// the Tick handler is attached only once.
        /// </summary>
        private DispatcherTimer _Timer;

        /// <summary>
        /// 行高度
        /// </summary>
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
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
        /// 是否显示标题行
        /// </summary>
        [Description("是否显示标题行")]
        public Visibility ShowTitle
        {
            get { return (Visibility)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }

        /// <summary>
        /// 定时刷新间隔（分钟）
        /// </summary>
        [Description("定时刷新间隔")]
        public int RefreshInterval
        {
            get { return (int)GetValue(RefreshIntervalProperty); }
            set { SetValue(RefreshIntervalProperty, value); }
        }

        /// <summary>
        /// 是否启用活动与不活动处理
        /// </summary>
        public bool EnableActiveAndDeactive
        {
            get { return (bool)GetValue(EnableActiveAndDeActiveProperty); }
            set { SetValue(EnableActiveAndDeActiveProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type so the theme template supplies the named
        /// ListBox and presenter, and gives Background and Foreground type-specific defaults.
        /// </summary>
        static QuaberixInfoEconomicCalendar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixInfoEconomicCalendar),
                new FrameworkPropertyMetadata(typeof(QuaberixInfoEconomicCalendar)));

            BackgroundProperty.OverrideMetadata(typeof(QuaberixInfoEconomicCalendar),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(28, 28, 30))));
            ForegroundProperty.OverrideMetadata(typeof(QuaberixInfoEconomicCalendar),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(225, 225, 225))));
        }

        /// <summary>
        /// ctor
        /// </summary>
        public QuaberixInfoEconomicCalendar()
        {
            // Built before the design-mode check so the field is never null, even in the designer,
            // where the aggregator subscription is skipped.
            _infoEconomicCalendarModels = new ObservableCollection<InfoEconomicCalendarModel>();
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // Undone in Dispose; without that call the aggregator keeps the subscription.
            UcfContext.EventAggregator.Subscribe(this);
        }

        /// <summary>
        /// 初始之后
        /// </summary>
        /// <param name="e"></param>
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);
            // InitControl runs first so the collection is already bound when InitData fills it;
            // the timer starts last, so its first tick comes one full interval after the initial
            // load.
            InitControl();
            InitData();
            InitTimer();
        }

        private void InitControl()
        {
            _InfoEconomicCalendarList = VisualTreeOper.FindFirstVisualChild<ListBox>(this, "InfoEconomicCalendarList");
            _InfoEconomicCalendarListScrollContent = VisualTreeOper.FindFirstVisualChild<ScrollContentPresenter>(this, "InfoEconomicCalendarListScrollContent");

            if (_InfoEconomicCalendarList == null || _InfoEconomicCalendarListScrollContent == null)
            {
                return;
            }

            // 绑定数据
            _InfoEconomicCalendarList.ItemsSource = _infoEconomicCalendarModels;

            // 优化ListBox大小显示问题
            InitListBoxSize(_InfoEconomicCalendarListScrollContent.ActualHeight);

            // 监听服务器连接事件
            QuaberixContext.QuoteAdapter.OnConnected += QuoteAdapter_OnConnected;
        }

        private void QuoteAdapter_OnConnected(object sender, ServerInfo serverInfo, SessionStatus sessionStatus)
        {
            // Queues the reload onto the control's dispatcher so the bound collection and the
            // DispatcherTimer are touched on the UI thread, whatever thread raises the event.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                InitData();
                InitTimer();
            }));
        }

        /// <summary>
        /// 优化ListBox之前不会显示全行信息或显示空行信息的问题
        /// </summary>
        /// <param name="actualHeight"></param>
        private void InitListBoxSize(double actualHeight)
        {
            // Splits the height into rows near 26 units each, then stretches them to fill exactly.
            // For example, 100 / 26 ≈ 3.85, which rounds to 4 rows, so ItemHeight becomes 25.
            // Math.Round rounds halves to even, so 65 / 26 = 2.5 gives 2 rows of 32.5.
            var count = Convert.ToInt32(Math.Round(actualHeight / 26));
            // Heights under 13 round to zero rows; returning here keeps the previous ItemHeight
            // and avoids dividing by zero.
            if (count < 1)
            {
                return;
            }
            ItemHeight = actualHeight / count;
        }

        /// <summary>
        /// 定时回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerCallback(object sender, EventArgs e)
        {
            // Ticks still fire while the timer runs, for example when EnableActiveAndDeactive is
            // false, but loading is skipped while IsActived is false.
            if (!IsActived)
            {
                return;
            }
            InitData();
        }

        private void InitTimer()
        {
            // RefreshInterval is read as minutes; with the default of 1, ticks arrive every
            // minute, and zero or a negative value just stops any timer that exists.
            if (RefreshInterval > 0)
            {
                if (_Timer == null)
                {
                    _Timer = new DispatcherTimer();
                    _Timer.Tick += OnTimerCallback;
                }
                // Stopping before setting the interval restarts the countdown, so each call, such
                // as the one after a reconnect, pushes the next tick a full interval ahead.
                _Timer.Stop();
                _Timer.Interval = TimeSpan.FromMinutes(RefreshInterval);
                _Timer.Start();
            }
            else
            {
                _Timer?.Stop();
            }
        }

        /// <summary>
        /// 尺寸变化
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The presenter is null until InitControl has found it, so size changes before then
            // are ignored.
            if (_InfoEconomicCalendarListScrollContent != null)
            {
                InitListBoxSize(_InfoEconomicCalendarListScrollContent.ActualHeight);
            }
        }

        /// <summary>
        /// Async void, so callers cannot await it; every caller is on the UI thread, and the await
        /// resumes there, so the collection is only changed on that thread.
        /// </summary>
        private async void InitData()
        {
            // The connect handler and the timer call back in here, so a later call can still load
            // once the adapter exists.
            if (QuaberixContext.InformationAdapter == null)
            {
                QuoteAdapterLogger.Logger.LogError("错误", "行情接口为空！");
                return;
            }

            try
            {
                // 请求接口
                var data = await Task.Run(() => QuaberixContext.InformationAdapter.GetEconomicCalendarList(DateTime.Today, 1, 100));

                // Cleared before the null check, so a response with no data empties the list
                // instead of leaving older entries; if the request throws, this line is not
                // reached and the old entries remain.
                _infoEconomicCalendarModels.Clear();

                if (data == null || data.Data == null)
                {
                    return;
                }

                foreach (var item in data.Data)
                {
                    // Copies each field into a new model, so the list holds its own objects rather
                    // than the adapter's items.
                    _infoEconomicCalendarModels.Add(new InfoEconomicCalendarModel
                    {
                        Date=item.Date,
                        Time=item.Time,
                        Country=item.Country,
                        IndexName=item.IndexName,
                        PredictValue=item.PredictValue,
                        PreValue=item.PreValue,
                        PublishValue=item.PublishValue,
                        Importance=item.Importance
                    });
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the list keeps what it held when the exception
                // occurred.
                QuoteAdapterLogger.Logger.LogException(ex,"InitFinancialAccount");
            }
        }

        /// <summary>
        /// 控件不活动时，停止定时刷新
        /// </summary>
        /// <param name="e"></param>
        protected override void OnComponentDeactived(RoutedEventArgs e)
        {
            base.OnComponentDeactived(e);
            // When this flag is false, deactivation leaves the timer running.
            if (!EnableActiveAndDeactive)
            {
                return;
            }
            _Timer?.Stop();
        }

        /// <summary>
        /// 控件活动时，继续定时刷新
        /// </summary>
        /// <param name="e"></param>
        protected override void OnComponentActived(RoutedEventArgs e)
        {
            base.OnComponentActived(e);
            if (!EnableActiveAndDeactive)
            {
                return;
            }
            // InitTimer restarts the countdown, so the first tick after activation comes one full
            // interval later rather than at once.
            InitTimer();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Stops ticks first so no reload refills the collection after it is cleared.
            _Timer?.Stop();
            _infoEconomicCalendarModels.Clear();
            UcfContext.EventAggregator.Unsubscribe(this);
            // Removing the handler works even if InitControl never added it, since removing a
            // handler that is not attached does nothing.
            QuaberixContext.QuoteAdapter.OnConnected -= QuoteAdapter_OnConnected;
        }
    }
}
