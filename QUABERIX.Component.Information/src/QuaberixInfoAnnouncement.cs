/*
 * Shows a list of announcements, either for one instrument chosen through StockCodeKey or for a
 * market category, and loads them through the information adapter on a background task. The
 * results are copied into an observable collection that is bound to a ListBox found in the control
 * template. Loading starts once the component content is initialized. After that, a dispatcher
 * timer reloads every RefreshInterval minutes, and a quote server reconnect also triggers a
 * reload. Clicking an item raises the bubbling InfoClicked event and records a click behavior.
 * Unless a handler marks the event handled, the click then opens or reuses one detail window that
 * every instance shares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QUABERIX.Adapter.Information;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using QUABERIX.Adapter.Quote;
using System.Threading.Tasks;
namespace QUABERIX.Component.Information {
	/// <summary>
	/// 信息公告
	/// </summary>
	public class QuaberixInfoAnnouncement : ComponentBase, IDisposable {
		/// <summary>
		/// Created lazily by InitialTimer and reused afterwards. Its ticks reload with
		/// isTimerRefresh set, so an empty result does not wipe the rows already shown.
		/// </summary>
		DispatcherTimer _timer;
		/// <summary>
		/// 公告列表
		/// </summary>
		ObservableCollection<InformationModel> _dataSource;
		/// <summary>
		/// Static, so one detail window is shared by every instance of this control.
		/// _detailWnd_Closed sets it back to null so that the next click builds a new window.
		/// </summary>
		static InformationDetailWnd _detailWnd;
		/// <summary>
		/// 公告列表
		/// </summary>
		ListBox listContent;
		/// <summary>
		/// listbox中滚动块
		/// </summary>
		ScrollContentPresenter scrollContentPresenterScrollableViewport;
		string newsWebAddr;
		/// <summary>
		/// Together with MarketCode this holds the instrument currently shown. GetData reads both
		/// before and after its await to detect that the instrument changed while a load was
		/// running.
		/// </summary>
		string ProdCode { get; set; }

		string MarketCode { get; set; }

		/// <summary>
		/// With the default true, OnComponentDeactived stops the timer and OnComponentActived
		/// restarts it. With false the timer keeps running across deactivation, but _timer_Tick
		/// still skips while the component is inactive.
		/// </summary>
		public static DependencyProperty EnableActiveAndDeActiveProperty = DependencyProperty.Register("EnableActiveAndDeActive", typeof(bool), typeof(QuaberixInfoAnnouncement), new PropertyMetadata(true));

		/// <summary>
		/// 是否在激活与反激活时控制定时器
		/// </summary>
		public bool EnableActiveAndDeactive {
			get { return (bool)GetValue(EnableActiveAndDeActiveProperty); }
			set { SetValue(EnableActiveAndDeActiveProperty, value); }
		}

		/// <summary>
		/// 类型
		/// </summary>
		[Description("公告类型")]
		public AnnouncementType AnnouncementType {
			get { return (AnnouncementType)GetValue(AnnouncementTypeProperty); }
			set { SetValue(AnnouncementTypeProperty, value); }
		}

		public static readonly DependencyProperty AnnouncementTypeProperty =
			DependencyProperty.Register("AnnouncementType", typeof(AnnouncementType), typeof(QuaberixInfoAnnouncement),
				new PropertyMetadata(AnnouncementType.IndividualStock));
		/// <summary>
		/// 资讯市场类型
		/// </summary>
		[Description("资讯市场")]
		public InfoMarketType InfoMarketType {
			get { return (InfoMarketType)GetValue(InfoMarketTypeProperty); }
			set { SetValue(InfoMarketTypeProperty, value); }
		}

		/// <summary>
		/// Only Bond maps to a category code in MarketCateCode. Every other value sends an empty
		/// category code to the market announcement request.
		/// </summary>
		public static readonly DependencyProperty InfoMarketTypeProperty =
			DependencyProperty.Register("InfoMarketType", typeof(InfoMarketType), typeof(QuaberixInfoAnnouncement),
				new PropertyMetadata(InfoMarketType.Bond));

		/// <summary>
		/// 行高
		/// </summary>
		public double ItemHeight {
			get { return (double)GetValue(ItemHeightProperty); }
			set { SetValue(ItemHeightProperty, value); }
		}

		/// <summary>
		/// The default 24 applies only until ResetRowHeight finds the viewport and fits the rows to
		/// its height.
		/// </summary>
		public static readonly DependencyProperty ItemHeightProperty =
			DependencyProperty.Register("ItemHeight", typeof(double), typeof(QuaberixInfoAnnouncement),
				new PropertyMetadata(24.00));

		/// <summary>
		/// 类别宽度
		/// </summary>
		public double TypeWidth {
			get { return (double)GetValue(TypeWidthProperty); }
			set { SetValue(TypeWidthProperty, value); }
		}

		/// <summary>
		/// IsShowInfoType keeps this at 100 or 0. The default of 0 matches IsShowInfoType
		/// defaulting to false.
		/// </summary>
		public static readonly DependencyProperty TypeWidthProperty =
			DependencyProperty.Register("TypeWidth", typeof(double), typeof(QuaberixInfoAnnouncement),
				new PropertyMetadata(0.00));

		/// <summary>
		/// 股票编码
		/// </summary>
		[Description("股票信息")]
		public QuoteCode StockCodeKey {
			get { return (QuoteCode)GetValue(StockCodeKeyProperty); }
			set { SetValue(StockCodeKeyProperty, value); }
		}

		/// <summary>
		/// Every new value, null included, is passed to ChangeQuoteCodeInfo, where a null or empty
		/// code clears the list.
		/// </summary>
		public static readonly DependencyProperty StockCodeKeyProperty =
			DependencyProperty.Register("StockCodeKey", typeof(QuoteCode), typeof(QuaberixInfoAnnouncement),
				new PropertyMetadata(null, (e, o) => {
					QuaberixInfoAnnouncement control = e as QuaberixInfoAnnouncement;
					if (control != null) {
						var nCode = o.NewValue as QuoteCode;
						control.ChangeQuoteCodeInfo(nCode);
					}
				}));

		/// <summary>
		/// 品种发生改变
		/// </summary>
		/// <param name="e"></param>
		void ChangeQuoteCodeInfo(QuoteCode e) {
			// A null or empty code clears the list immediately and resets ProdCode and MarketCode.
			if (e == null || string.IsNullOrEmpty(e.ProdCode)) {
				ProdCode = null;
				MarketCode = null;
				_dataSource.Clear();
				return;
			}
			ProdCode = e.ProdCode;
			MarketCode = e.MarketCode;
			// Before the template is applied, the codes are only stored.
			// OnComponentContentInitialized later calls GetData, which picks them up.
			if (!IsComponentContentInitialized)
				return;
			GetData();
		}
		/// <summary>
		/// 日期格式
		/// </summary>
		[Description("日期格式")]
		public string DateFormat {
			get { return (string)GetValue(DateFormatProperty); }
			set { SetValue(DateFormatProperty, value); }
		}
		/// <summary>
		/// The format is applied only when CreateData builds or updates rows. Changing it leaves
		/// the dates already shown untouched until the next load.
		/// </summary>
		public static readonly DependencyProperty DateFormatProperty =
			DependencyProperty.Register("DateFormat", typeof(string), typeof(QuaberixInfoAnnouncement),
				new PropertyMetadata("MM-dd"));
		/// <summary>
		/// 时间格式
		/// </summary>
		[Description("时间格式")]
		public string TimeFormat {
			get { return (string)GetValue(TimeFormatProperty); }
			set { SetValue(TimeFormatProperty, value); }
		}
		public static readonly DependencyProperty TimeFormatProperty =
			DependencyProperty.Register("TimeFormat", typeof(string), typeof(QuaberixInfoAnnouncement),
				new PropertyMetadata("HH:mm"));
		/// <summary>
		/// 是否显示资讯类别
		/// </summary>
		[Description("是否显示资讯类别")]
		public bool IsShowInfoType {
			get { return (bool)GetValue(IsShowInfoTypeProperty); }
			set { SetValue(IsShowInfoTypeProperty, value); }
		}
		public static readonly DependencyProperty IsShowInfoTypeProperty =
			DependencyProperty.Register("IsShowInfoType", typeof(bool), typeof(QuaberixInfoAnnouncement),
				new PropertyMetadata(false, (e, o) => {
					QuaberixInfoAnnouncement control = e as QuaberixInfoAnnouncement;
					if (control == null) return;
					// Turning the type column on gives it a width of 100. Turning it off collapses
					// it to 0.
					control.TypeWidth = (bool)o.NewValue ? 100 : 0;
				}));

		/// <summary>
		/// 刷新间隔（分）
		/// </summary>
		[Description("定时刷新间隔")]
		public int RefreshInterval {
			get { return (int)GetValue(RefreshIntervalProperty); }
			set { SetValue(RefreshIntervalProperty, value); }
		}
		/// <summary>
		/// The value is in minutes: 5 gives a reload every 5 minutes. Zero or a negative value
		/// makes InitialTimer stop any running timer.
		/// </summary>
		public static readonly DependencyProperty RefreshIntervalProperty =
			DependencyProperty.Register("RefreshInterval", typeof(int), typeof(QuaberixInfoAnnouncement),
				new PropertyMetadata(5));


		/// <summary>
		/// 标题显示状态
		/// </summary>
		[Description("是否显示标题")]
		public Visibility ShowTitle {
			get { return (Visibility)GetValue(ShowTitleProperty); }
			set { SetValue(ShowTitleProperty, value); }
		}

		public static readonly DependencyProperty ShowTitleProperty =
			DependencyProperty.Register("ShowTitle", typeof(Visibility), typeof(QuaberixInfoAnnouncement),
				new PropertyMetadata(Visibility.Visible));


		/// <summary>
		/// 标题前景色
		/// </summary>
		[Description("标题前景色")]
		public SolidColorBrush TitleForeground {
			get { return (SolidColorBrush)GetValue(TitleForegroundProperty); }
			set { SetValue(TitleForegroundProperty, value); }
		}

		public static readonly DependencyProperty TitleForegroundProperty =
			DependencyProperty.Register("TitleForeground", typeof(SolidColorBrush), typeof(QuaberixInfoAnnouncement),
				new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(163, 163, 163))));

		/// <summary>
		/// 标题背景色
		/// </summary>
		[Description("标题背景色")]
		public SolidColorBrush TitleBackground {
			get { return (SolidColorBrush)GetValue(TitleBackgroundProperty); }
			set { SetValue(TitleBackgroundProperty, value); }
		}

		public static readonly DependencyProperty TitleBackgroundProperty =
			DependencyProperty.Register("TitleBackground", typeof(SolidColorBrush), typeof(QuaberixInfoAnnouncement),
				new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(37, 37, 39))));
		/// <summary>
		/// 选中背景色
		/// </summary>
		[Description("选中背景色")]
		public SolidColorBrush ItemSelectedBackground {
			get { return (SolidColorBrush)GetValue(ItemSelectedBackgroundProperty); }
			set { SetValue(ItemSelectedBackgroundProperty, value); }
		}

		public static readonly DependencyProperty ItemSelectedBackgroundProperty =
			DependencyProperty.Register("ItemSelectedBackground", typeof(SolidColorBrush), typeof(QuaberixInfoAnnouncement),
				new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(31, 56, 89))));


		/// <summary>
		/// 鼠标移入背景色
		/// </summary>
		[Description("鼠标移入背景色")]
		public SolidColorBrush ItemMouseOverBackground {
			get { return (SolidColorBrush)GetValue(ItemMouseOverBackgroundProperty); }
			set { SetValue(ItemMouseOverBackgroundProperty, value); }
		}

		public static readonly DependencyProperty ItemMouseOverBackgroundProperty =
			DependencyProperty.Register("ItemMouseOverBackground", typeof(SolidColorBrush), typeof(QuaberixInfoAnnouncement),
				new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(17, 36, 55))));

		/// <summary>
		/// 当公告被点击时发生
		/// </summary>
		[Description("公告列表单击事件")]
		public event QuaberixInfoDetailEventHandler InfoClicked {
			add => base.AddHandler(InfoClickedEvent, value);
			remove => base.RemoveHandler(InfoClickedEvent, value);
		}

		/// <summary>
		/// The event bubbles, so handlers on ancestor elements also receive it. Setting Handled
		/// suppresses the built-in detail window.
		/// </summary>
		public static readonly RoutedEvent InfoClickedEvent =
			EventManager.RegisterRoutedEvent("InfoClicked", RoutingStrategy.Bubble,
				typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixInfoAnnouncement));

		/// <summary>
		/// 触发公告被点击事件
		/// </summary>
		/// <param name="args"></param>
		protected virtual void OnInfoClicked(QuaberixInfoDetailEventArgs args) {			
			RaiseEvent(args);
		}

		static QuaberixInfoAnnouncement() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixInfoAnnouncement), new FrameworkPropertyMetadata(typeof(QuaberixInfoAnnouncement)));
			BackgroundProperty.OverrideMetadata(typeof(QuaberixInfoAnnouncement), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(28, 28, 30))));
			ForegroundProperty.OverrideMetadata(typeof(QuaberixInfoAnnouncement), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(225, 225, 225))));
		}
		public QuaberixInfoAnnouncement() {
			// The collection is created before the design-mode check. ChangeQuoteCodeInfo and
			// Dispose call Clear on it, so it must exist even in the designer.
			_dataSource = new ObservableCollection<InformationModel>();
			newsWebAddr = string.Empty;
			//如果是DesignMode下的设计场景跳过初始化
			if (DesignerProperties.GetIsInDesignMode(this)) { return; }
			// Paired with the Unsubscribe call in Dispose.
			UcfContext.EventAggregator.Subscribe(this, null);
		}

		protected override void OnComponentContentInitialized(RoutedEventArgs e) {
			base.OnComponentContentInitialized(e);			
			// The order matters: InitialControl binds the collection to the ListBox before GetData
			// starts filling it.
			InitialControl();
			GetData();
		}
		void InitialControl() {			
			listContent = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<ListBox>(this, "listbox_content");
			scrollContentPresenterScrollableViewport = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<ScrollContentPresenter>(this, "PART_ScrollContentPresenter");
			// If either template part is missing, the method returns before binding, wiring the
			// click handler, reading the news address or subscribing to OnConnected.
			if (listContent == null || scrollContentPresenterScrollableViewport == null)
				return;			
			listContent.ItemsSource = _dataSource;//初始化绑定Item
			listContent.PreviewMouseLeftButtonDown += ListBox_PreviewMouseLeftButtonDown;
			ResetRowHeight(scrollContentPresenterScrollableViewport.ActualHeight);
			newsWebAddr = QuaberixContext.InformationAdapter?.GetNewsWebAddr();
			// A reconnect reloads the list. The handler is removed in Dispose.
			QuaberixContext.QuoteAdapter.OnConnected += QuoteAdapter_OnConnected;
		}
		/// <summary>
		/// The handler is hooked to the preview event, so it runs before the ListBox processes the
		/// click. Because the method is async void, anything after the snapshot await runs later on
		/// the UI thread.
		/// </summary>
		async void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			var originalSource = e.OriginalSource as DependencyObject;
			if (originalSource == null)
				return;
			// ContainerFromElement maps the clicked visual to its item container. A click outside
			// any item yields null and is ignored.
			var listBoxItem = ItemsControl.ContainerFromElement(listContent, originalSource) as ListBoxItem;
			if (listBoxItem == null)
				return;
			var info = listBoxItem.Content as InformationModel;
			if (info == null)
				return;
			string title = "资讯详情";
			if (AnnouncementType == AnnouncementType.IndividualStock) {
				string stockName = string.Empty;
				string stockCode = this.ProdCode;
				// The cached snapshot is tried first, and only on a miss is it fetched off the UI
				// thread. If the fetch fails it is logged, and the title then carries ProdCode
				// with no name.
				var smodel = QuaberixContext.QuoteAdapter.GetSnapshotByCache(this.ProdCode, this.MarketCode);
				if (smodel == null) {
					try {
						smodel = await Task.Run<QuoteSnapshot>(GetSnapshot);
					}
					catch (Exception ex) {
						QuoteAdapterLogger.Logger.LogException(ex, "CompanyProfile", HSLogLevel.Warn);
					}
				}
				if (smodel != null) {
					// Trailing spaces are trimmed from the name. DisplayProdCode replaces ProdCode
					// in the title only when it is non-empty.
					stockName = smodel.Name.TrimEnd();
					if (!string.IsNullOrEmpty(smodel.DisplayProdCode)) {
						stockCode = smodel.DisplayProdCode;
					}
				}
				title = string.Format("资讯详情-{0}{1}", stockCode, stockName);
			}
			QuaberixInfoDetailEventArgs args = new QuaberixInfoDetailEventArgs(info, title, InfoClickedEvent);
			OnInfoClicked(args);
			// The behavior record is written before the Handled check, so it happens even when a
			// handler takes over the click.
			var behavior = BehaviorProperties.GetBehaviorInfo(this);
			if (behavior != null) {
				QuaberixContext.BehaviorAnalysisManager.ReocrdBehaviorInfosByDependencyObject(this
							, BehaviorOperationEnum.Click
							, new KeyValuePair<string, object>("module", behavior.MoudleName ?? "")
							, new KeyValuePair<string, object>("findinfo", info.Title ?? ""));
			}
			if (args.Handled) { return; }
			// The first click creates the window, owned by this control's window. Later clicks
			// navigate the existing window to the new page.
			if (_detailWnd == null) {
				_detailWnd = new InformationDetailWnd(info.URL, title);
				_detailWnd.Owner = Window.GetWindow(this);
				_detailWnd.Closed += _detailWnd_Closed;
				_detailWnd.Show();
			}
			else {
				_detailWnd.OpenPage(info.URL, title);
				_detailWnd.Show();
			}
		}

		void QuoteAdapter_OnConnected(object sender, ServerInfo e, SessionStatus f) {
			// BeginInvoke queues the reload on this control's dispatcher instead of running it
			// inside the adapter callback.
			Dispatcher.BeginInvoke(new Action(RefutishData));
		}
		void ResetRowHeight(double scrollContentPresenterActualHeight) {
			// Fits a whole number of rows into the viewport at roughly 26 each. Example: 250 high
			// gives Round(9.6)=10 rows of 25. A viewport under 13 high rounds to 0 and the
			// current item height is kept.
			int rowCount = Convert.ToInt32(Math.Round(scrollContentPresenterActualHeight / 26));
			if (rowCount <= 0)
				return;
			ItemHeight = scrollContentPresenterActualHeight / rowCount;
		}

		/// <summary>
		/// Each call stops and restarts the timer, which resets its countdown. This happens on
		/// every non-timer load and on every activation.
		/// </summary>
		void InitialTimer() {
			//资讯刷新间隔
			int interval = RefreshInterval;
			if (interval > 0) {
				if (_timer == null) {
					_timer = new DispatcherTimer();
					_timer.Tick += _timer_Tick;
				}
				_timer.Stop();
				_timer.Interval = TimeSpan.FromMinutes(interval);
				_timer.Start();
			}
			else {
				_timer?.Stop();
			}
		}

		void _timer_Tick(object sender, EventArgs e) {
			// Inactive ticks are skipped, but the timer keeps running.
			if (IsActived == false)
				return;
			//列表为空时不刷新
			GetData(true);
		}
		/// <summary>
		/// 大小发生改变
		/// </summary>
		/// <param name="sizeInfo"></param>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
			base.OnRenderSizeChanged(sizeInfo);
			// Until InitialControl finds the viewport, resizing does nothing.
			if (scrollContentPresenterScrollableViewport != null)
				ResetRowHeight(scrollContentPresenterScrollableViewport.ActualHeight);
		}

		/// <summary>
		/// A call to GetData() with no arguments resolves here, not to the optional-parameter
		/// overload. The load returns at its first await, so the timer restarts right away, even
		/// when the load later bails out.
		/// </summary>
		void GetData() {
			GetData(false);
			InitialTimer();
		}
		/// <summary>
		/// 公告类型为市场时的类型编码
		/// </summary>
		string MarketCateCode {
			get {
				if (InfoMarketType.Bond == InfoMarketType)
					return "WENV 100102 000";
				return "";
			}
		}
		/// <summary>
		/// The codes are captured up front. If StockCodeKey changes during the await, the
		/// comparison after the load drops the stale result instead of showing it.
		/// </summary>
		async void GetData(bool isTimerRefresh = false) {
			string prodCode = ProdCode;
			string marketCode = MarketCode;
			try {
				if (QuaberixContext.InformationAdapter == null) {
					QuoteAdapterLogger.Logger.LogError("QuaberixInfoAnnouncement", "no InformationAdapter");
					return;
				}
				IAnnouncementList list = null;
				// Any other AnnouncementType leaves list null, which is treated like an empty
				// result.
				if (AnnouncementType == AnnouncementType.IndividualStock) {
					if (string.IsNullOrEmpty(ProdCode))
						return;
					list = await Task.Run<IAnnouncementList>(GetAnnouncementList);
				}
				else if (AnnouncementType == AnnouncementType.Market) {
					var categoryCode = MarketCateCode;
					list = await Task.Run(() => QuaberixContext.InformationAdapter.GetMarketAnnouncementList(categoryCode, 1, 100));
				}
				if (ProdCode != prodCode || MarketCode != marketCode)
					return;
				if (list == null || list.Data == null || list.Data.Count == 0) {
					// An empty result clears the list on a normal load but keeps the old rows on a
					// timer refresh.
					if (isTimerRefresh == false) { _dataSource.Clear(); }//非定时刷新下清除掉旧数据
					return;
				}
				CreateData(list.Data);
			}
			catch (Exception ex) {
				// Any failure in the request or in CreateData is logged here and leaves the list
				// as it was.
				QuoteAdapterLogger.Logger.LogException(ex, "no InformationAdapter", HSLogFormat.Detail);
			}
		}
		//得到公告列表数据
		void CreateData(List<IAnnouncementItem> data) {
			if (_dataSource.Count > data.Count) {
				//删除多余的
				int extraCount = _dataSource.Count - data.Count;
				for (int i = 0; i < extraCount; i++) {
					_dataSource.RemoveAt(_dataSource.Count - 1);//逐个移除最后一个
				}
			}
			//重新绑定或者添加
			for (int i = 0; i < data.Count; i++) {
				if (_dataSource.Count <= i) {
					_dataSource.Add(new InformationModel() { Date = data[i].PublishDate.ToString(this.DateFormat), Title = data[i].InfoTitle, ID = data[i].URLId, Type = data[i].FileType, SourceName=data[i].SourceName, URL=data[i].URL });
				}
				else {
					_dataSource[i].Date = data[i].PublishDate.ToString(this.DateFormat);
					_dataSource[i].Title = data[i].InfoTitle;
					_dataSource[i].ID = data[i].URLId;
					_dataSource[i].Type = data[i].FileType;
					_dataSource[i].SourceName = data[i].SourceName;
					_dataSource[i].URL = data[i].URL;
				}
			}
			// Assigns the same collection that InitialControl already bound.
			this.listContent.ItemsSource = _dataSource;
		}
		/// <summary>
		/// 组件停用时停止定时刷新
		/// </summary>
		/// <param name="e"></param>
		protected override void OnComponentDeactived(RoutedEventArgs e) {
			base.OnComponentDeactived(e);
			if (!this.EnableActiveAndDeactive)
				return;
			// Only the timer stops here. A load already in flight still completes.
			_timer?.Stop();
		}

		/// <summary>
		/// 组件激活时重启定时刷新
		/// </summary>
		/// <param name="e"></param>
		protected override void OnComponentActived(RoutedEventArgs e) {
			base.OnComponentActived(e);
			if (!this.EnableActiveAndDeactive)
				return;
			// This can start the timer even before the first load, as long as RefreshInterval is
			// above 0.
			InitialTimer();
		}
		#region IDispose支持

		/// <summary>
		/// 释放资源
		/// </summary>
		public void Dispose() {			
			// Undoes the hooks from the constructor and InitialControl. It also stops the timer,
			// disposes the detail window and empties the list.
			if (listContent != null) {
				listContent.PreviewMouseLeftButtonDown -= ListBox_PreviewMouseLeftButtonDown;
			}
			_timer?.Stop();
			_detailWnd?.Dispose();
			_dataSource.Clear();
			UcfContext.EventAggregator.Unsubscribe(this);
			QuaberixContext.QuoteAdapter.OnConnected -= QuoteAdapter_OnConnected;
		}
		#endregion

		/// <summary>
		/// Runs on a thread-pool thread and reads ProdCode and MarketCode at the moment it runs.
		/// </summary>
		QuoteSnapshot GetSnapshot() {
			return QuaberixContext.QuoteAdapter.GetSnapshot(this.ProdCode, this.MarketCode, null, null);
		}

		void _detailWnd_Closed(object sender, EventArgs e) {
			//窗体关闭会从内存中完全释放
			_detailWnd.Dispose();
			_detailWnd = null;
			listContent.SelectedIndex = -1;//表示没有公告被选中
		}

		void RefutishData() {
			// Goes through the parameterless GetData, so a reconnect also restarts the timer.
			GetData();
		}
		IAnnouncementList GetAnnouncementList() {
			// Runs on a thread-pool thread and reads the current codes. GetData then compares them
			// with the values it captured before the await.
			return QuaberixContext.InformationAdapter.GetAnnouncementList(this.ProdCode, this.MarketCode, 1, 100);
		}
	}
}
