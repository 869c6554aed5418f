/*
 * Shows a list of information reports for one quote code and opens a report's page in a detail
 * window when it is clicked. A change to StockCodeKey stores ProdCode and MarketCode. Once the
 * template content is ready, it reloads the list on a worker thread and restarts a refresh timer
 * that counts in minutes. The reload runs from StockCodeKeyPropertyChanged_Exec, which is also
 * called after template initialization and when the quote adapter reconnects. Results are copied
 * into the Infos collection in place. Component activation and deactivation start and stop the
 * timer, and Dispose undoes the subscriptions made in the constructor and InitControls.
 */
using QUABERIX.Adapter.Information;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TORREBEX.Log;
using TORREBEX.WPF.Core;

namespace QUABERIX.Component.Information
{
    /// <summary>
    /// 行情资讯
    /// </summary>
    public class QuaberixInfoReport : ComponentBase, IDisposable
    {
        /// <summary>
        /// Created lazily by SetTimerRefresh and reused afterwards; its ticks reload data only
        /// while the component is active.
        /// </summary>
        private DispatcherTimer timerRefresh;
        /// <summary>
        /// Bound as the ListBox ItemsSource and kept as the same instance; UpdateInfos edits it by
        /// index instead of replacing it.
        /// </summary>
        private ObservableCollection<InformationModel> Infos = new ObservableCollection<InformationModel>();
        private ListBox listBox;
        /// <summary>
        /// The template's scroll presenter; its ActualHeight is the space that SetItemHeight
        /// divides into rows.
        /// </summary>
        private ScrollContentPresenter visual;
        /// <summary>
        /// Static, so one detail window is shared by every instance of this control. The first
        /// click creates it, later clicks reuse it through OpenPage, and Wnd_Closed sets it back to
        /// null.
        /// </summary>
        private static InformationDetailWnd mInformationDetailWnd = null;
        /// <summary>
        /// Empty after construction, then set from the information adapter in InitControls, or null
        /// when no adapter is loaded.
        /// </summary>
        private string newsWebAddr;

        /// <summary>
        /// These hold the last non-empty code; worker-thread fetches read them, and UpdateDataAsync
        /// compares them after an await to detect a code change.
        /// </summary>
        private string ProdCode { get; set; }
        private string MarketCode { get; set; }

        /// <summary>
        /// Registered under the name "EnableActiveAndDeactive". When false, OnComponentActived and
        /// OnComponentDeactived leave the refresh timer as it is.
        /// </summary>
        public static DependencyProperty EnableActiveAndDeActiveProperty = DependencyProperty.Register("EnableActiveAndDeactive", typeof(bool), typeof(QuaberixInfoReport), new PropertyMetadata(true));
        public bool EnableActiveAndDeactive
        {
            get { return (bool)GetValue(EnableActiveAndDeActiveProperty); }
            set { SetValue(EnableActiveAndDeActiveProperty, value); }
        }

        /// <summary>
        /// Keeps the default of 24 until SetItemHeight first runs in InitControls.
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(QuaberixInfoReport), new PropertyMetadata(24.0));
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        /// <summary>
        /// 属性:注册时指定属性的信息
        /// </summary>
        public static readonly DependencyProperty StockCodeKeyProperty =
            DependencyProperty.Register(
                nameof(StockCodeKey),  //属性名
                typeof(QuoteCode),  //属性类型
                typeof(QuaberixInfoReport), //依赖属性的所有者类型
                new PropertyMetadata(null, StockCodeKeyPropertyChanged) //属性的元数据
                );

        /// <summary>
        /// 行情商品信息
        /// </summary>
        [Description("股票信息")]
        public QuoteCode StockCodeKey
        {
            get { return (QuoteCode)GetValue(StockCodeKeyProperty); }
            set { SetValue(StockCodeKeyProperty, value); }
        }

        /// <summary>
        /// 股票标识属性值更改触发事件
        /// </summary>
        /// <param name="d">依赖属性</param>
        /// <param name="e">事件参数:旧值与新值</param>
        private static void StockCodeKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Property-changed callbacks for any other owner type are ignored.
            if (!(d is QuaberixInfoReport tmp))
            {
                return;
            }

            tmp.ChangeStockCodeKey(e.NewValue as QuoteCode);
        }

        private void ChangeStockCodeKey(QuoteCode qc)
        {
            // An empty code clears the list but leaves ProdCode and MarketCode at their previous
            // values.
            if (qc == null || string.IsNullOrEmpty(qc.ProdCode))
            {
                Infos.Clear();
                return;
            }

            ProdCode = qc.ProdCode;
            MarketCode = qc.MarketCode;

            // Before the template is ready, only the codes are stored;
            // OnComponentContentInitialized later performs the first load with them.
            if (!IsComponentContentInitialized)
            {
                return;
            }

            StockCodeKeyPropertyChanged_Exec();
        }

        public static readonly DependencyProperty DateFormatProperty =
            DependencyProperty.Register(
                nameof(DateFormat),  //属性名
                typeof(string),  //属性类型
                typeof(QuaberixInfoReport), //依赖属性的所有者类型
                new PropertyMetadata("yyyy-MM-dd") //属性的元数据
                );

        /// <summary>
        /// Applied to report dates that are not today.
        /// </summary>
        [Description("日期格式")]
        public string DateFormat
        {
            get { return (string)GetValue(DateFormatProperty); }
            set { SetValue(DateFormatProperty, value); }
        }

        public static readonly DependencyProperty TimeFormatProperty =
          DependencyProperty.Register(
              nameof(TimeFormat),  //属性名
              typeof(string),  //属性类型
              typeof(QuaberixInfoReport), //依赖属性的所有者类型
              new PropertyMetadata("yyyy-MM-dd") //属性的元数据
              );

        /// <summary>
        /// Applied when the publish date is today. With the defaults, this format equals
        /// DateFormat, so both cases render the same text.
        /// </summary>
        [Description("时间格式")]
        public string TimeFormat
        {
            get { return (string)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }

        public static readonly DependencyProperty IsShowInfoTypeProperty =
           DependencyProperty.Register(
               nameof(IsShowInfoType),  //属性名
               typeof(bool),  //属性类型
               typeof(QuaberixInfoReport), //依赖属性的所有者类型
               new PropertyMetadata(false) //属性的元数据
               );

        [Description("是否显示资讯类别")]
        public bool IsShowInfoType
        {
            get { return (bool)GetValue(IsShowInfoTypeProperty); }
            set { SetValue(IsShowInfoTypeProperty, value); }
        }

        public static readonly DependencyProperty RefreshIntervalProperty =
            DependencyProperty.Register(
                nameof(RefreshInterval),  //属性名
                typeof(int),  //属性类型
                typeof(QuaberixInfoReport), //依赖属性的所有者类型
                new PropertyMetadata(5) //属性的元数据
                );

        /// <summary>
        /// Counted in minutes, and 0 or less turns timer refresh off. There is no change callback,
        /// so a new value takes effect only on the next SetTimerRefresh call.
        /// </summary>
        [Description("定时刷新间隔")]
        public int RefreshInterval
        {
            get { return (int)GetValue(RefreshIntervalProperty); }
            set { SetValue(RefreshIntervalProperty, value); }
        }

        public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register("ShowTitle", typeof(Visibility), typeof(QuaberixInfoReport), new PropertyMetadata(Visibility.Visible));

        [Description("是否显示标题行")]
        public Visibility ShowTitle
        {
            get { return (Visibility)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }

        /// <summary>
        /// 标题的前景色
        /// </summary>
        public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register("TitleForeground", typeof(SolidColorBrush), typeof(QuaberixInfoReport), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(163, 163, 163))));
        [Description("标题前景色")]
        public SolidColorBrush TitleForeground
        {
            get { return (SolidColorBrush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        /// <summary>
        /// 标题的背景色
        /// </summary>
        public static readonly DependencyProperty TitleBackgroundProperty = DependencyProperty.Register("TitleBackground", typeof(SolidColorBrush), typeof(QuaberixInfoReport), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(37, 37, 39))));
        [Description("标题背景色")]
        public SolidColorBrush TitleBackground
        {
            get { return (SolidColorBrush)GetValue(TitleBackgroundProperty); }
            set { SetValue(TitleBackgroundProperty, value); }
        }

        /// <summary>
        /// 行情列表选中状态背景色
        /// </summary>
        public static readonly DependencyProperty ItemSelectedBackgroundProperty = DependencyProperty.Register("ItemSelectedBackground", typeof(SolidColorBrush), typeof(QuaberixInfoReport), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(31, 56, 89))));
        [Description("选中背景色")]
        public SolidColorBrush ItemSelectedBackground
        {
            get { return (SolidColorBrush)GetValue(ItemSelectedBackgroundProperty); }
            set { SetValue(ItemSelectedBackgroundProperty, value); }
        }

        /// <summary>
        /// 行情列表 鼠标移入状态背景色
        /// </summary>
        public static readonly DependencyProperty ItemMouseOverBackgroundProperty = DependencyProperty.Register("ItemMouseOverBackground", typeof(SolidColorBrush), typeof(QuaberixInfoReport), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(17, 36, 55))));
        [Description("鼠标移入背景色")]
        public SolidColorBrush ItemMouseOverBackground
        {
            get { return (SolidColorBrush)GetValue(ItemMouseOverBackgroundProperty); }
            set { SetValue(ItemMouseOverBackgroundProperty, value); }
        }

        /// <summary>
        /// The event bubbles and is raised before the built-in detail window opens. A handler that
        /// sets Handled stops that window from being shown.
        /// </summary>
        public static readonly RoutedEvent InfoClickedEvent = EventManager.RegisterRoutedEvent("InfoClicked",
         RoutingStrategy.Bubble,
         typeof(QuaberixInfoDetailEventHandler),
         typeof(QuaberixInfoReport));

        [Description("研报列表单击事件")]
        public event QuaberixInfoDetailEventHandler InfoClicked
        {
            add { AddHandler(InfoClickedEvent, value); }
            remove { RemoveHandler(InfoClickedEvent, value); }
        }

        protected virtual void OnInfoClicked(QuaberixInfoDetailEventArgs args)
        {
            RaiseEvent(args);
        }

        /// <summary>
        /// Points the default style key at this type so its theme template is used, and sets dark
        /// default background and light foreground brushes.
        /// </summary>
        static QuaberixInfoReport()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixInfoReport), new FrameworkPropertyMetadata(typeof(QuaberixInfoReport)));

            Control.BackgroundProperty.OverrideMetadata(typeof(QuaberixInfoReport), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(28, 28, 30))));

            Control.ForegroundProperty.OverrideMetadata(typeof(QuaberixInfoReport), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(225, 225, 225))));
        }

        /// <summary>
        /// The designer skips the event-aggregator subscription; Dispose removes it.
        /// </summary>
        public QuaberixInfoReport()
        {          
            newsWebAddr = string.Empty;

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // for event aggregator
            UcfContext.EventAggregator.Subscribe(this, null);
        }

        /// <summary>
        /// Runs when the template content is ready. Controls must be found before the first load,
        /// because UpdateInfos writes to listBox.
        /// </summary>
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            InitControls();

            StockCodeKeyPropertyChanged_Exec();
        }

        private void InitControls()
        {
            // Both template parts are looked up by name. If either is missing, no ItemsSource,
            // click handler or OnConnected subscription is set up.
            listBox = VisualTreeOper.FindFirstVisualChild<ListBox>(this, "lb_InfoReport");
            visual = VisualTreeOper.FindFirstVisualChild<ScrollContentPresenter>(this, "visual");

            if (listBox == null || visual == null)
            {
                return;
            }

            listBox.ItemsSource = Infos;
            listBox.PreviewMouseLeftButtonDown += ListView_PreviewMouseLeftButtonDown;

            // Example: a height of 260 gives 10 rows of 26. A height of 250 rounds 9.6 up to 10
            // rows of 25, so the rows exactly fill the visible area.
            SetItemHeight(visual.ActualHeight);

            newsWebAddr = QuaberixContext.InformationAdapter?.GetNewsWebAddr();
            // After a reconnection, QuoteAdapter_OnConnected reloads the list for the current
            // code.
            QuaberixContext.QuoteAdapter.OnConnected += QuoteAdapter_OnConnected;
        }

        /// <summary>
        /// Preview handler, so it runs before the ListBox changes selection. ContainerFromElement
        /// maps the clicked visual to its ListBoxItem, and clicks on empty space or non-item
        /// content are ignored.
        /// </summary>
        private async void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is DependencyObject dp))
            {
                return;
            }

            var item = ItemsControl.ContainerFromElement(listBox, dp) as ListBoxItem;
            if (item == null)
            {
                return;
            }

            if (!(item.Content is InformationModel model))
            {
                return;
            }

            //显示名称及代码
            string stockName = string.Empty;
            // Falls back to the raw ProdCode, with an empty name, when no snapshot can be
            // obtained.
            string stockCode = this.ProdCode;

            //从缓存中获取股票名称，股票代码，这样在点击研报时，研报窗口会比较快打开；
            var quoteSnapshot = QuaberixContext.QuoteAdapter.GetSnapshotByCache(this.ProdCode, MarketCode);
            //如果缓存中的股票名称及代码为空，则从接口中重新获取一次
            if (quoteSnapshot == null)
            {
                try
                {
                    // A cache miss fetches the snapshot on the thread pool. A failure is only
                    // logged at debug level, and the title is then built without a name.
                    quoteSnapshot = await System.Threading.Tasks.Task.Run(() => GetQuoteSnapshot());
                }
                catch (Exception ex)
                {
                    QuoteAdapterLogger.Logger.LogException(ex, "QuaberixInfoReport.ListView_PreviewMouseLeftButtonDown", HSLogLevel.Debug);
                }
            }

            if (quoteSnapshot != null)
            {
                // A non-empty DisplayProdCode replaces ProdCode in the title.
                stockName = quoteSnapshot.Name.TrimEnd();
                if (!string.IsNullOrEmpty(quoteSnapshot.DisplayProdCode))
                {
                    stockCode = quoteSnapshot.DisplayProdCode;
                }
            }

            //详情窗口标题
            string wndTitle = string.Format(" 资讯 - {0} {1}", stockCode, stockName);

            QuaberixInfoDetailEventArgs eventArg = new QuaberixInfoDetailEventArgs(model, wndTitle, InfoClickedEvent);

            this.OnInfoClicked(eventArg);

            if (eventArg.Handled)
            {
                return;
            }

            // The first click creates the window, owned by this control's window. Later clicks
            // from any instance navigate the same window with OpenPage and keep its original
            // owner.
            if (mInformationDetailWnd == null)
            {
                mInformationDetailWnd = new InformationDetailWnd(model.URL, wndTitle);
                mInformationDetailWnd.Owner = Window.GetWindow(this);
                mInformationDetailWnd.Closed += Wnd_Closed;
                mInformationDetailWnd.Show();
            }
            else
            {
                mInformationDetailWnd.OpenPage(model.URL, wndTitle);
                mInformationDetailWnd.Show();
            }
        }

        /// <summary>
        /// Captures the codes before awaiting, so a result for a code that has since changed is
        /// thrown away. The continuation resumes on the UI thread that started the call, which
        /// allows Infos to be edited. Exceptions are logged and not rethrown.
        /// </summary>
        private async void UpdateDataAsync(bool isTimerRefresh = false)
        {
            var tmpProdCode = ProdCode;
            var tmpMarketCode = MarketCode;

            if (string.IsNullOrEmpty(ProdCode))
            {
                return;
            }

            if (QuaberixContext.InformationAdapter == null)
            {
                //未加载资讯适配器
                QuoteAdapterLogger.Logger.LogError("行情适配器资讯功能未加载", "QuaberixInfoReport.UpdateDataAsync");
                return;
            }

            try
            {
                // GetReportList reads ProdCode and MarketCode when the worker thread runs; the
                // check after the await covers a code change during the fetch.
                var result = await System.Threading.Tasks.Task.Run(() => GetReportList());
                if (ProdCode != tmpProdCode || MarketCode != tmpMarketCode)
                {
                    return;
                }

                // An empty result clears the list on a direct load. On a timer refresh, the rows
                // already shown are kept.
                if (result == null || result.Data == null || result.Data.Count == 0)
                {
                    if (!isTimerRefresh)
                    {
                        Infos.Clear();
                    }
                    return;
                }

                UpdateInfos(result.Data);
            }
            catch (Exception ex)
            {
                QuoteAdapterLogger.Logger.LogException(ex, "QuaberixInfoReport.UpdateDataAsync");
            }
        }

        private void QuoteAdapter_OnConnected(object sender, ServerInfo args, SessionStatus status)
        {
            // Marshals the reload onto the control's dispatcher, because it touches the ListBox
            // and Infos.
            Dispatcher.BeginInvoke(new Action(() => { StockCodeKeyPropertyChanged_Exec(); }));
        }

        private void SetItemHeight(double actualHeight)
        {
            // Number of roughly 26-pixel rows that fit the height, rounded to the nearest whole
            // row.
            int itemCount = Convert.ToInt32(Math.Round(actualHeight / 26));
            this.ItemHeight = actualHeight / itemCount;
        }

        private void SetTimerRefresh()
        {
            if (this.RefreshInterval > 0)
            {
                if (timerRefresh == null)
                {
                    timerRefresh = new DispatcherTimer();
                    timerRefresh.Tick += TimerRefresh_Tick;
                }

                // Stopping before setting the interval restarts the countdown, so each code change
                // or activation waits a full interval before the next tick.
                timerRefresh.Stop();
                timerRefresh.Interval = TimeSpan.FromMinutes(this.RefreshInterval);
                timerRefresh.Start();
            }
            else
            {
                //定时刷新为0时，取消定时刷新
                timerRefresh?.Stop();
            }
        }

        private void TimerRefresh_Tick(object sender, EventArgs e)
        {
            // Ticks are skipped while the component is inactive; this matters when
            // EnableActiveAndDeactive is false and the timer keeps running.
            if (!this.IsActived)
            {
                return;
            }

            UpdateDataAsync(true);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // visual is null until InitControls has found it, so resizes before then do nothing.
            if (visual != null)
            {
                SetItemHeight(visual.ActualHeight);
            }
        }

        private void StockCodeKeyPropertyChanged_Exec()
        {
            UpdateDataAsync();
            SetTimerRefresh();
        }

        /// <summary>
        /// Syncs Infos to reportList by position: surplus rows are removed from the end, matching
        /// indexes are overwritten, and extra reports are appended. Example: 5 rows and 3 reports
        /// remove 2 rows and overwrite 3; 2 rows and 4 reports overwrite 2 rows and add 2.
        /// </summary>
        private void UpdateInfos(List<IReportItem> reportList)
        {
            if (Infos.Count > reportList.Count)
            {
                var dif = Infos.Count - reportList.Count;
                for (int i = 0; i < dif; i++)
                {
                    Infos.RemoveAt(Infos.Count - 1);
                }
            }

            for (int i = 0; i < reportList.Count; i++)
            {
                if (Infos.Count <= i)
                {
                    Infos.Add(new InformationModel()
                    {
                        Date = reportList[i].PublishDate.Date == DateTime.Today ? reportList[i].PublishDate.ToString(this.TimeFormat) : reportList[i].PublishDate.ToString(this.DateFormat),
                        Title = reportList[i].Title,
                        ID = reportList[i].TextId,
                        URL = reportList[i].URL
                    });
                }
                else
                {
                    Infos[i].Date = reportList[i].PublishDate.Date == DateTime.Today ? reportList[i].PublishDate.ToString(this.TimeFormat) : reportList[i].PublishDate.ToString(this.DateFormat);
                    Infos[i].Title = reportList[i].Title;
                    Infos[i].ID = reportList[i].TextId;
                    Infos[i].URL = reportList[i].URL;
                }
            }

            listBox.ItemsSource = Infos;
        }

        /// <summary>
        /// Stopping the timer here means inactive components make no periodic requests.
        /// </summary>
        protected override void OnComponentDeactived(RoutedEventArgs e)
        {
            base.OnComponentDeactived(e);

            if (!this.EnableActiveAndDeactive)
            {
                return;
            }

            // stop TimerRefresh
            timerRefresh?.Stop();
        }

        /// <summary>
        /// Restarts the timer with a full interval; it does not reload immediately.
        /// </summary>
        protected override void OnComponentActived(RoutedEventArgs e)
        {
            base.OnComponentActived(e);

            if (!this.EnableActiveAndDeactive)
            {
                return;
            }

            SetTimerRefresh();
        }


        /// <summary>
        /// Undoes the handler, timer, aggregator and OnConnected hookups. It also disposes the
        /// static detail window, which other instances share.
        /// </summary>
        public void Dispose()
        {
            if (listBox != null)
            {
                listBox.PreviewMouseLeftButtonDown -= ListView_PreviewMouseLeftButtonDown;
            }

            timerRefresh?.Stop();
            mInformationDetailWnd?.Dispose();
            Infos.Clear();
            UcfContext.EventAggregator.Unsubscribe(this);
            QuaberixContext.QuoteAdapter.OnConnected -= QuoteAdapter_OnConnected;
        }
        /// <summary>
        /// Runs on a worker thread and uses the current field values, not the values from the
        /// click.
        /// </summary>
        private QuoteSnapshot GetQuoteSnapshot()
        {
            return QuaberixContext.QuoteAdapter.GetSnapshot(ProdCode, MarketCode);
        }

        /// <summary>
        /// Clears the shared reference so the next click creates a new window, and deselects this
        /// instance's list.
        /// </summary>
        private void Wnd_Closed(object sender, EventArgs e)
        {
            mInformationDetailWnd.Dispose();
            mInformationDetailWnd = null;

            listBox.SelectedIndex = -1;
        }

        /// <summary>
        /// Runs on a worker thread with the fixed arguments 1 and 100, using ProdCode and
        /// MarketCode as they are when it executes.
        /// </summary>
        private IReportList GetReportList()
        {
            return QuaberixContext.InformationAdapter.GetReportList(ProdCode, MarketCode, 1, 100);
        }
    }


}
