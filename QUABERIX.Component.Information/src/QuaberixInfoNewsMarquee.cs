/*
 * Shows a scrolling ticker of news headlines fetched from the shared information adapter and keeps
 * it refreshed. Once the templated NewsMarquee part is found, Init fetches once, starts a
 * DispatcherTimer that fetches again every RefreshInterval minutes, and sets the marquee's
 * animation duration. Each AnimationEnd sets that duration again from the latest data. A fetch
 * runs the adapter call on a background task, stores the result, estimates the headline length and
 * rebuilds the bound NewsBlock list shown in the marquee. Theme change messages from the event
 * aggregator rebuild the blocks from the stored result, so they pick up the current Foreground.
 */
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// 资讯 新闻栏目
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Style", "CSE0003:不能用 var 声明。需要标明类型。", Justification = "<挂起>")]
    [TemplatePart(Name = PART_MarqueeControl, Type = typeof(HsMarquee))]
    public class QuaberixInfoNewsMarquee : QUABERIX.Core.ComponentBase, IHandle<QUABERIX.Common.Models.ThemeChangedMessage>
    {
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public QuaberixInfoNewsMarquee()
        {
            // Init replaces this collection whenever the template part is found, so UpdateData
            // fills the instance created there.
            NewsInfoCollection = new ObservableCollection<NewsBlock>();
            //添加主题消息监听
            UcfContext.EventAggregator.Subscribe(this);
            // The refresh timer stops while the control is unloaded and starts again when it is loaded.
            this.Unloaded += (s, e) => this.FRefreshTimer?.Stop();
            // The timer is restarted only if it already exists, which needs an earlier
            // GetRefreshTimer call with a positive RefreshInterval. GetRefreshTimer reads the
            // interval again, so a value changed while unloaded takes effect here, and a value of
            // zero or less leaves the timer stopped.
            this.Loaded += (s, e) => { if (this.FRefreshTimer != null) this.GetRefreshTimer(); };
        }
        /// <summary>
        /// 初始化
        /// </summary>
        static QuaberixInfoNewsMarquee()
        {
            MouseLeftClickEvent = EventManager.RegisterRoutedEvent("MouseLeftClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(QuaberixInfoNewsMarquee));
            // The defaults are RollInterval 10 seconds per unit of length, RefreshInterval 1
            // minute and RequestCount 50 items. None of these properties has a change callback. A
            // new RefreshInterval applies only when GetRefreshTimer runs again. RollInterval and
            // RequestCount apply at the next StartAnimation or fetch.
            RollIntervalProperty = DependencyProperty.Register("RollInterval", typeof(int), typeof(QuaberixInfoNewsMarquee), new PropertyMetadata(10));
            RefreshIntervalProperty = DependencyProperty.Register("RefreshInterval", typeof(int), typeof(QuaberixInfoNewsMarquee), new PropertyMetadata(1));
            RequestCountProperty = DependencyProperty.Register("RequestCount", typeof(int), typeof(QuaberixInfoNewsMarquee), new PropertyMetadata(50));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixInfoNewsMarquee), new FrameworkPropertyMetadata(typeof(QuaberixInfoNewsMarquee)));

            var defaultBack = System.Windows.Media.Color.FromRgb(44, 44, 48);
            // Foreground is copied into each NewsBlock, so a new Foreground shows only after
            // UpdateData rebuilds the blocks.
            BackgroundProperty.OverrideMetadata(typeof(QuaberixInfoNewsMarquee), new FrameworkPropertyMetadata(new SolidColorBrush(defaultBack)));
            BorderBrushProperty.OverrideMetadata(typeof(QuaberixInfoNewsMarquee), new FrameworkPropertyMetadata(new SolidColorBrush(defaultBack)));
            ForegroundProperty.OverrideMetadata(typeof(QuaberixInfoNewsMarquee), new FrameworkPropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(247, 255, 145))));
        }
        #endregion
        #region 路由事件

        /// <summary>
        /// 鼠标事件
        /// </summary>
        public event RoutedEventHandler MouseLeftClick
        {
            add
            {
                base.AddHandler(MouseLeftClickEvent, value);
            }
            remove
            {
                base.RemoveHandler(MouseLeftClickEvent, value);
            }
        }
        #endregion
        #region 路由事件辅助
        /// <summary>
        /// 鼠标单击事件
        /// </summary>
        public static RoutedEvent MouseLeftClickEvent;
        #endregion
        #region 变量属性
        /// <summary>
        /// 滚动速度
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Style", "CSE0003:不能用 var 声明。需要标明类型。", Justification = "<挂起>")]
        public int RollInterval
        {
            get { return (int)GetValue(RollIntervalProperty); }
            set { SetValue(RollIntervalProperty, value); }
        }
        /// <summary>
        /// RollIntervalProperty注册
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Style", "CSE0003:不能用 var 声明。需要标明类型。", Justification = "<挂起>")]
        public static readonly DependencyProperty RollIntervalProperty;
        /// <summary>
        /// 刷新时间
        /// </summary>
        public int RefreshInterval
        {
            get { return (int)GetValue(RefreshIntervalProperty); }
            set { SetValue(RefreshIntervalProperty, value); }
        }
        /// <summary>
        /// RefreshIntervalProperty注册 
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Style", "CSE0003:不能用 var 声明。需要标明类型。", Justification = "<挂起>")]
        public static readonly DependencyProperty RefreshIntervalProperty;

        /// <summary>
        /// 新闻抓取条数
        /// </summary>
        public int RequestCount
        {
            get { return (int)GetValue(RequestCountProperty); }
            set { SetValue(RequestCountProperty, value); }
        }
        /// <summary>
        /// RequestCountProperty注册 
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Style", "CSE0003:不能用 var 声明。需要标明类型。", Justification = "<挂起>")]
        public static readonly DependencyProperty RequestCountProperty;
        #endregion
        #region 私有变量
        /// <summary>
        /// 滚动显示控件
        /// </summary>
        private HsMarquee FMarquee;
        /// <summary>
        /// The template must give the HsMarquee part this name, because
        /// OnComponentContentInitialized finds it with this name.
        /// </summary>
        private const string PART_MarqueeControl = "NewsMarquee";
        /// <summary>
        /// 资讯数据列表
        /// </summary>
        private IMarqueeList FMarqueeList;
        /// <summary>
        /// 新闻列表绑定数据
        /// </summary>
        private ObservableCollection<NewsBlock> NewsInfoCollection;
        /// <summary>
        /// 新闻列表
        /// </summary>
        private InfoNewsListControl FNewsListControl;
        /// <summary>
        /// 新闻字符
        /// </summary>
        private int FwordsCount;
        /// <summary>
        /// 定时器
        /// </summary>
        private System.Windows.Threading.DispatcherTimer FRefreshTimer;
        #endregion
        #region 方法管理
        /// <summary>
        /// 模板加载
        /// </summary>
        /// <param name="e"></param>
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);
            FMarquee = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<TORREBEX.WPF.Controls.HsMarquee>(this, PART_MarqueeControl);
            // Without the marquee part, no handler is attached, no data is fetched and no timer is
            // created, so the Loaded handler also does nothing later.
            if (FMarquee == null)
                return;
            // AnimationEnd calls StartAnimation, which sets Duration from the newest FwordsCount,
            // so each following pass uses the length from the latest fetch.
            this.FMarquee.AnimationEnd += FMarquee_AnimationEnd;
            this.Init();
        }
        /// <summary>
        /// 动画完成事件
        /// </summary>
        /// <param name="e"></param>
        /// <param name="o"></param>
        private void FMarquee_AnimationEnd(object e, RoutedEventArgs o)
        {
            this.StartAnimation();
        }
        /// <summary>
        /// 获取数据信息
        /// </summary>
        private void GetRefreshTimer()
        {
            // RefreshInterval is in minutes; for example, 1 gives a tick every 60 seconds. A value
            // of zero or less stops any existing timer.
            if (this.RefreshInterval > 0)
            {
                if (this.FRefreshTimer == null)
                {
                    // The timer and its Tick handler are created once, and later calls reuse them.
                    this.FRefreshTimer = new System.Windows.Threading.DispatcherTimer();
                    this.FRefreshTimer.Tick += FRefreshTimer_Tick;
                }
                // Stopping and starting again makes the next tick come a full interval after this
                // call.
                this.FRefreshTimer.Stop();
                this.FRefreshTimer.Interval = TimeSpan.FromMinutes(this.RefreshInterval);
                this.FRefreshTimer.Start();
            }
            else
            {
                this.FRefreshTimer?.Stop();
            }
        }
        /// <summary>
        /// 更新数据信息
        /// </summary>
        /// <param name="e"></param>
        /// <param name="o"></param>
        private void FRefreshTimer_Tick(object e, EventArgs o)
        {
            //判断控件加载状态
            if (!this.IsActived)
            {
                // IsActived comes from the base component. When it is false the tick is skipped,
                // but the timer keeps running for the next one.
                return;
            }
            this.GetMarqueeList();
        }

        /// <summary>
        /// 开始动画
        /// </summary>
        public void StartAnimation()
        {
            // Duration is RollInterval seconds times the length estimate, or times RequestCount
            // while the estimate is zero. For example, with RollInterval 10 and RequestCount 50 a
            // pass lasts 500 seconds, and with FwordsCount 12 it lasts 120 seconds.
            this.FMarquee.Duration = this.FwordsCount == 0 ? TimeSpan.FromSeconds(this.RollInterval * this.RequestCount) : TimeSpan.FromSeconds(this.RollInterval * this.FwordsCount);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            this.NewsInfoCollection = new ObservableCollection<NewsBlock>();
            // One list control is created here and reused by every UpdateData. GetMarqueeList is
            // async void and returns at its first await, so StartAnimation below normally runs
            // while FwordsCount is still zero and uses RequestCount; the measured length applies
            // from the next AnimationEnd.
            this.FNewsListControl = new InfoNewsListControl();
            //第一次获取数据信息
            this.GetMarqueeList();
            //数据获取刷新定时器
            this.GetRefreshTimer();
            //开始启动播放
            this.StartAnimation();
        }
        /// <summary>
        /// 拉取数据信息
        /// </summary>
        private async void GetMarqueeList()
        {
            try
            {
                // Without an adapter the fetch is logged and skipped, and the marquee keeps its
                // earlier content.
                if (QuaberixContext.InformationAdapter == null)
                {
                    QuoteAdapterLogger.Logger.LogError("资讯适配器 IInformationAdapter 异常");
                    return;
                }
                // RequestCount is read on the UI thread before Task.Run because reading a
                // dependency property from the worker thread throws. Only the adapter call runs on
                // the worker.
                int count = this.RequestCount;
                // Because the method starts on the UI thread, code after the await resumes there,
                // so fields and the bound collection are updated on the UI thread.
                var rtn = await Task.Run<IMarqueeList>(() => { return QuaberixContext.InformationAdapter.GetMarqueeList(count); });
                if (rtn == null || rtn.Data == null)
                {
                    return;
                }
                //记录字符长度，获取动画时长
                this.FMarqueeList = rtn;
                // The estimate is the total title characters plus 30 per item, divided by 50 with
                // integer division. For example, titles of 20, 25 and 35 characters give (80 + 90)
                // / 50 = 3. An empty list gives 0, and StartAnimation then falls back to
                // RequestCount.
                this.FwordsCount = ((rtn.Data.Sum(e => e.Title.Length) + (rtn.Data.Count * 30)) / 50);
                this.UpdateData(rtn);
            }
            catch (Exception ex)
            {
                // Exceptions from the adapter call, the length estimate or the block rebuild end
                // here. Because the method is async void, they do not reach the caller.
                QuoteAdapterLogger.Logger.LogException(ex, "拉取数据信息", TORREBEX.Log.HSLogFormat.Text);
            }
        }

        /// <summary>
        /// 更新数据block
        /// </summary>
        /// <param name="list"></param>
        private void UpdateData(IMarqueeList list)
        {
            // The collection is cleared and refilled rather than replaced, so the same instance
            // stays the ItemsSource across updates.
            this.NewsInfoCollection.Clear();
            foreach (IMarqueeItem item in list.Data)
            {
                // Each line shows the publish date in brackets followed by the title, with fixed
                // spacing, and the date uses its default string form.
                string str = string.Format("  [{0}]     {1}", item.PublishDate, item.Title);
                this.NewsInfoCollection.Add(new NewsBlock() { Info = str, CurrentInfoBrush = Foreground, URL = item.Url });
            }

            this.FNewsListControl.NewsInfoList.ItemsSource = this.NewsInfoCollection;
            this.FMarquee.Content = this.FNewsListControl;
        }

        /// <summary>
        /// 主题变更
        /// </summary>
        /// <param name="value"></param>
        public void MsgHandle(QUABERIX.Common.Models.ThemeChangedMessage value, string srcHandleID = null)
        {
            // Before the first successful fetch there is nothing to rebuild, so theme changes are
            // ignored. After that, the stored result is reused without calling the adapter.
            if (this.FMarqueeList == null)
            {
                return;
            }
            this.UpdateData(this.FMarqueeList);
        }
        #endregion
    }
}
