/*
 * Shows a list of market news headlines in a templated WPF control and opens a detail page for the
 * item the user clicks. Once the template content is initialized, the control finds its ListBox
 * and scroll presenter and binds the list to an observable collection. It then loads news and
 * starts a refresh timer. The same load runs again on each timer tick while the component is
 * active, and again after the quote adapter reconnects. A click raises a bubbling InfoClicked
 * event first, and shows the detail window only if no handler marks the event handled.
 */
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
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Information;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Information.Resources;
using QUABERIX.Core;

namespace QUABERIX.Component.Information
{
	/// <summary>
	/// Needs the named template parts "_lb" (a ListBox) and "_scp" (a ScrollContentPresenter).
	/// Without both, the list shows nothing and clicks do nothing.
	/// </summary>
	public class QuaberixInfoFinancialNews : ComponentBase, IDisposable
	{
		/// <summary>
		/// Created lazily by StartTimer, which attaches the Tick handler only once. It stays null
		/// if RefreshInterval is never positive.
		/// </summary>
		private DispatcherTimer _timer;

		/// <summary>
		/// Bound once as the ListBox ItemsSource. Each successful load replaces its contents in
		/// place, so the binding never has to be reset.
		/// </summary>
		private ObservableCollection<InformationModel> _nws = new ObservableCollection<InformationModel>();

		private ListBox _lb;

		private ScrollContentPresenter _scp;

		/// <summary>
		/// Static, so every instance of this control shares one detail window. A later click in any
		/// instance reuses it through OpenPage instead of opening a second window.
		/// </summary>
		private static InformationDetailWnd _webPage = null;

		/// <summary>
		/// Its only role is a switch. When the adapter returns a non-empty value, clicks open each
		/// item's own URL instead of the fixed article link built from the item ID.
		/// </summary>
		private string _newsWebAddr = string.Empty;

		/// <summary>
		/// When false, component activation and deactivation leave the refresh timer alone.
		/// </summary>
		public static DependencyProperty EnableActiveAndDeActiveProperty = DependencyProperty.Register("EnableActiveAndDeActive", typeof(bool), typeof(QuaberixInfoFinancialNews), new PropertyMetadata(true));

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
		/// The default of 24 applies until RecalculateItemHeight runs, which happens once the
		/// scroll presenter is found and whenever the render size changes.
		/// </summary>
		public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(QuaberixInfoFinancialNews), new PropertyMetadata(24.0));

		public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register("TitleForeground", typeof(SolidColorBrush), typeof(QuaberixInfoFinancialNews), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(163, 163, 163))));

		public static readonly DependencyProperty TitleBackgroundProperty = DependencyProperty.Register("TitleBackground", typeof(SolidColorBrush), typeof(QuaberixInfoFinancialNews), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(37, 37, 39))));

		public static readonly DependencyProperty EvenBackgroundProperty = DependencyProperty.Register("EvenBackground", typeof(SolidColorBrush), typeof(QuaberixInfoFinancialNews), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(31, 56, 89))));

		public static readonly DependencyProperty ItemSelectedBackgroundProperty = DependencyProperty.Register("ItemSelectedBackground", typeof(SolidColorBrush), typeof(QuaberixInfoFinancialNews), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(31, 56, 89))));

		public static readonly DependencyProperty ItemMouseOverBackgroundProperty = DependencyProperty.Register("ItemMouseOverBackground", typeof(SolidColorBrush), typeof(QuaberixInfoFinancialNews), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(17, 36, 55))));

		public static readonly DependencyProperty SourceForegroundProperty = DependencyProperty.Register("SourceForeground", typeof(SolidColorBrush), typeof(QuaberixInfoFinancialNews), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(163, 163, 163))));

		/// <summary>
		/// Measured in minutes by StartTimer, so the default of 1 refreshes once a minute. A value
		/// of zero or less stops the timer.
		/// </summary>
		public static readonly DependencyProperty RefreshIntervalProperty = DependencyProperty.Register("RefreshInterval", typeof(int), typeof(QuaberixInfoFinancialNews), new PropertyMetadata(1));

		/// <summary>
		/// Passed as the page size of the news request. Only page 1 is ever asked for.
		/// </summary>
		public static readonly DependencyProperty RequestCountProperty = DependencyProperty.Register("RequestCount", typeof(int), typeof(QuaberixInfoFinancialNews), new PropertyMetadata(50));

		public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register("ShowTitle", typeof(Visibility), typeof(QuaberixInfoFinancialNews), new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty DateFormatProperty = DependencyProperty.Register("DateFormat", typeof(string), typeof(QuaberixInfoFinancialNews), new PropertyMetadata("MM-dd"));

		public static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register("TimeFormat", typeof(string), typeof(QuaberixInfoFinancialNews), new PropertyMetadata("HH:mm"));

		public static readonly DependencyProperty IsShowInfoTypeProperty = DependencyProperty.Register("IsShowInfoType", typeof(bool), typeof(QuaberixInfoFinancialNews), new PropertyMetadata(false));

		public static readonly DependencyProperty NullDisplayStringProperty = DependencyProperty.Register("NullDisplayString", typeof(string), typeof(QuaberixInfoFinancialNews), new PropertyMetadata(Langs.Finance_MarketNewsNoMedia));

		/// <summary>
		/// Bubbles, so a handler on any ancestor can take over the click. Setting Handled stops the
		/// built-in detail window from opening.
		/// </summary>
		public static readonly RoutedEvent InfoClickedEvent = EventManager.RegisterRoutedEvent("InfoClicked", RoutingStrategy.Bubble, typeof(QuaberixInfoDetailEventHandler), typeof(QuaberixInfoFinancialNews));

		public double ItemHeight
		{
			get
			{
				return (double)GetValue(ItemHeightProperty);
			}
			set
			{
				SetValue(ItemHeightProperty, value);
			}
		}

		[Description("标题前景色")]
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

		[Description("标题背景色")]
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

		[Description("隔行背景色")]
		public SolidColorBrush EvenBackground
		{
			get
			{
				return (SolidColorBrush)GetValue(EvenBackgroundProperty);
			}
			set
			{
				SetValue(EvenBackgroundProperty, value);
			}
		}

		[Description("选中背景色")]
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

		[Description("鼠标移入背景色")]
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

		[Description("来源前景色")]
		public SolidColorBrush SourceForeground
		{
			get
			{
				return (SolidColorBrush)GetValue(SourceForegroundProperty);
			}
			set
			{
				SetValue(SourceForegroundProperty, value);
			}
		}

		[Description("定时刷新间隔")]
		public int RefreshInterval
		{
			get
			{
				return (int)GetValue(RefreshIntervalProperty);
			}
			set
			{
				SetValue(RefreshIntervalProperty, value);
			}
		}

		public int RequestCount
		{
			get
			{
				return (int)GetValue(RequestCountProperty);
			}
			set
			{
				SetValue(RequestCountProperty, value);
			}
		}

		[Description("是否显示标题")]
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

		[Description("日期格式")]
		public string DateFormat
		{
			get
			{
				return (string)GetValue(DateFormatProperty);
			}
			set
			{
				SetValue(DateFormatProperty, value);
			}
		}

		[Description("时间格式")]
		public string TimeFormat
		{
			get
			{
				return (string)GetValue(TimeFormatProperty);
			}
			set
			{
				SetValue(TimeFormatProperty, value);
			}
		}

		[Description("是否显示资讯类别")]
		public bool IsShowInfoType
		{
			get
			{
				return (bool)GetValue(IsShowInfoTypeProperty);
			}
			set
			{
				SetValue(IsShowInfoTypeProperty, value);
			}
		}

		[Description("资讯来源为空时显示字符串")]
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

		[Description("新闻列表单击事件")]
		public event QuaberixInfoDetailEventHandler InfoClicked
		{
			add
			{
				AddHandler(InfoClickedEvent, value);
			}
			remove
			{
				RemoveHandler(InfoClickedEvent, value);
			}
		}

		/// <summary>
		/// Protected virtual, so a subclass can hook in before or instead of raising the routed
		/// event.
		/// </summary>
		protected virtual void OnInfoClicked(QuaberixInfoDetailEventArgs args)
		{
			RaiseEvent(args);
		}

		static QuaberixInfoFinancialNews()
		{
			// Makes the control pick up its template from the theme style keyed to this type. The
			// two overrides below only change the default colors.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixInfoFinancialNews), new FrameworkPropertyMetadata(typeof(QuaberixInfoFinancialNews)));
			Control.BackgroundProperty.OverrideMetadata(typeof(QuaberixInfoFinancialNews), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(28, 28, 30))));
			Control.ForegroundProperty.OverrideMetadata(typeof(QuaberixInfoFinancialNews), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(225, 225, 225))));
		}

		public QuaberixInfoFinancialNews()
		{
			// Skipped in the designer so design-time rendering does not touch the application's
			// event aggregator. Dispose undoes this subscription.
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				UcfContext.EventAggregator.Subscribe(this, null);
			}
		}

		/// <summary>
		/// The order matters: the template parts must be found and bound before the first load so
		/// that the loaded items appear in the list.
		/// </summary>
		protected override void OnComponentContentInitialized(RoutedEventArgs e)
		{
			base.OnComponentContentInitialized(e);
			InitializeTemplateParts();
			RefreshDataAndLayout();
		}

		private void InitializeTemplateParts()
		{
			_lb = VisualTreeOper.FindFirstVisualChild<ListBox>(this, "_lb");
			_scp = VisualTreeOper.FindFirstVisualChild<ScrollContentPresenter>(this, "_scp");
			// On an early return nothing is bound and no click or reconnect handler is attached.
			// RefreshDataAndLayout still runs afterwards, but it fills a collection that nothing
			// shows.
			if (_lb == null || _scp == null)
			{
				return;
			}
			_lb.ItemsSource = _nws;
			_lb.PreviewMouseLeftButtonDown += OnListPreviewMouseLeftButtonDown;
			RecalculateItemHeight(_scp.ActualHeight);
			// If the information adapter is null, this stores null. That still counts as empty at
			// click time.
			_newsWebAddr = QuaberixContext.InformationAdapter?.GetNewsWebAddr();
			// Each reconnect of the quote adapter triggers a fresh load and a timer restart.
			// Dispose removes this handler.
			QuaberixContext.QuoteAdapter.OnConnected += QuoteAdapter_OnConnected;
		}

		private void OnListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Handles the preview event, so it sees the press before the ListBox processes it. It
			// then walks from the clicked element up to its containing ListBoxItem, ignoring
			// presses outside any item.
			if (!(e.OriginalSource is DependencyObject origin))
			{
				return;
			}
			if (!(ItemsControl.ContainerFromElement(_lb, origin) is ListBoxItem listBoxItem))
			{
				return;
			}
			InformationModel informationModel = listBoxItem.Content as InformationModel;
			if (informationModel == null)
			{
				return;
			}
			// The default article link is built from the item ID. The item's own URL replaces it
			// only when _newsWebAddr is non-empty.
			string url = $"http://m.news.example/article/article_view.php?id={informationModel.ID}";
			if (!string.IsNullOrEmpty(_newsWebAddr))
			{
				url = informationModel.URL;
			}
			string info = "资讯详情";
			QuaberixInfoDetailEventArgs quaberixInfoDetailEventArgs = new QuaberixInfoDetailEventArgs(informationModel, info, InfoClickedEvent);
			OnInfoClicked(quaberixInfoDetailEventArgs);
			// A handled event ends the method here, so neither the detail window nor the behavior
			// record below happens.
			if (quaberixInfoDetailEventArgs.Handled)
			{
				return;
			}
			if (_webPage == null)
			{
				_webPage = new InformationDetailWnd(url, info);
				// The owner is the window hosting the control that first opened the detail window.
				// Later reuse from other instances keeps that owner.
				_webPage.Owner = Window.GetWindow(this);
				// The Closed handler clears the static field, so the next click builds a new
				// window instead of reusing a closed one.
				_webPage.Closed += OnWebPageClosed;
				_webPage.Show();
			}
			else
			{
				_webPage.OpenPage(url, info);
				_webPage.Show();
			}
			// Usage is recorded only for controls that carry behavior info. The title falls back
			// to an empty string when it is null.
			if (BehaviorProperties.GetBehaviorInfo(this) != null)
			{
				QuaberixContext.BehaviorAnalysisManager.ReocrdBehaviorInfosByDependencyObject(this, BehaviorOperationEnum.ControlluckEvent, new KeyValuePair<string, object>("InfoClickedName", "资讯详情"), new KeyValuePair<string, object>("InfoClickedTitle", informationModel.Title ?? ""));
			}
		}

		private void QuoteAdapter_OnConnected(object _, ServerInfo __, SessionStatus ___)
		{
			// Marshals onto this control's dispatcher, so the load and the timer setup run on the
			// UI thread whichever thread raises the event.
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				RefreshDataAndLayout();
			});
		}

		private void RecalculateItemHeight(double listHeight)
		{
			// Fits a whole number of rows of about 26 units into the visible height and stretches
			// them to fill it exactly. Example: a height of 250 gives round(9.6) = 10 rows of 25
			// each. A height under 13 still counts as one row.
			int rowCount = Math.Max(1, Convert.ToInt32(Math.Round(listHeight / 26.0)));
			ItemHeight = listHeight / rowCount;
		}

		private void StartTimer()
		{
			// Calling this again restarts the countdown with the current interval. Activation and
			// reconnect both rely on that.
			if (RefreshInterval > 0)
			{
				if (_timer == null)
				{
					_timer = new DispatcherTimer();
					_timer.Tick += OnTimer;
				}
				_timer.Stop();
				_timer.Interval = TimeSpan.FromMinutes(RefreshInterval);
				_timer.Start();
			}
			else
			{
				_timer?.Stop();
			}
		}

		private void OnTimer(object _, EventArgs __)
		{
			// The tick still fires while the component is inactive, unless deactivation stopped
			// the timer. This check skips the load in that case.
			if (base.IsActived)
			{
				LoadData(isTimerRefresh: true);
			}
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			if (_scp != null)
			{
				// Uses the presenter's height rather than the control's new size, because the rows
				// must fill the visible list area.
				RecalculateItemHeight(_scp.ActualHeight);
			}
		}

		private void RefreshDataAndLayout()
		{
			LoadData();
			StartTimer();
		}

		private async void LoadData(bool isTimerRefresh = false)
		{
			try
			{
				// Without the adapter the load is logged as failed and the current list is left as
				// it is.
				if (QuaberixContext.InformationAdapter == null)
				{
					QuoteAdapterLogger.Logger.LogError(Langs.Information_LoadInfoFailed, Langs.Information_SpiNotInit);
					return;
				}
				// Read here on the UI thread, because dependency properties cannot be read inside
				// the background task.
				int count = RequestCount;
				// The request runs on the thread pool. This method is only started on the
				// dispatcher, so the code after the await runs back on the UI thread and can
				// change the bound collection.
				QUABERIX.Common.Models.INewsList newsList = await Task.Run(() => QuaberixContext.InformationAdapter.GetMarketNewsList("", 1, count));
				if (newsList == null || newsList.Data == null || newsList.Data.Count == 0)
				{
					// An empty or missing result clears the list on an explicit load. On a timer
					// refresh it keeps the old items, so a failed poll does not blank the view.
					if (!isTimerRefresh)
					{
						_nws.Clear();
					}
					return;
				}
				_nws.Clear();
				foreach (INewsItem datum in newsList.Data)
				{
					// Items published today show only TimeFormat, and older ones show DateFormat;
					// with the defaults that is "14:05" versus "03-18". An empty media name
					// displays NullDisplayString, while the tooltip keeps the raw value.
					_nws.Add(new InformationModel
					{
						Date = ((datum.PublishDate.Date == DateTime.Today) ? datum.PublishDate.ToString(TimeFormat) : datum.PublishDate.ToString(DateFormat)),
						Title = datum.InfoTitle,
						ID = datum.NewsId,
						Source = (string.IsNullOrEmpty(datum.Media) ? NullDisplayString : datum.Media),
						SourceToolTip = datum.Media,
						URL = datum.URL
					});
				}
			}
			catch (Exception e)
			{
				// The method is async void, so this catch is the only thing stopping a failed load
				// from reaching the dispatcher as an unhandled exception.
				QuoteAdapterLogger.Logger.LogException(e, Langs.Information_LoadInfoFailed, (HSLogFormat)2);
			}
		}

		protected override void OnComponentDeactived(RoutedEventArgs e)
		{
			base.OnComponentDeactived(e);
			// Only the timer stops. Already loaded items stay visible, and activation restarts the
			// timer through StartTimer.
			if (EnableActiveAndDeactive)
			{
				_timer?.Stop();
			}
		}

		protected override void OnComponentActived(RoutedEventArgs e)
		{
			base.OnComponentActived(e);
			if (EnableActiveAndDeactive)
			{
				StartTimer();
			}
		}

		/// <summary>
		/// Detaches what the constructor and InitializeTemplateParts attached, so the aggregator
		/// and the quote adapter stop referring to this control.
		/// </summary>
		public void Dispose()
		{
			if (_lb != null)
			{
				_lb.PreviewMouseLeftButtonDown -= OnListPreviewMouseLeftButtonDown;
			}
			_timer?.Stop();
			// Because the window field is static, this disposes the detail window that all
			// instances share.
			_webPage?.Dispose();
			_nws.Clear();
			UcfContext.EventAggregator.Unsubscribe(this);
			QuaberixContext.QuoteAdapter.OnConnected -= QuoteAdapter_OnConnected;
		}

		private void OnWebPageClosed(object _, EventArgs __)
		{
			// Runs on the instance that created the window, so the selection cleared below belongs
			// to that instance's list.
			_webPage.Dispose();
			_webPage = null;
			_lb.SelectedIndex = -1;
		}
	}
}
