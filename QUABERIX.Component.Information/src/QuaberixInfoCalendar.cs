/*
 * Shows today's calendar entries, fetched from QuaberixContext.InformationAdapter, as rows in a
 * templated ListBox. After the component content is initialized, the template parts are looked up,
 * the shared _listInfoCalendar collection is bound as the list's ItemsSource, and a first load
 * runs. Each later load clears and refills that same collection, so the list updates without being
 * rebound. A load is triggered again whenever the quote adapter raises OnConnected, and row height
 * is refitted to the viewport whenever the control is resized. Dispose clears the rows and
 * detaches the aggregator subscription and the OnConnected handler.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QUABERIX.Component.Information
{
    public partial class QuaberixInfoCalendar : ComponentBase, IDisposable
    {
        /// <summary>
        /// Created in the constructor before the design-mode check, so it is non-null in the
        /// designer too; it is the single collection bound to the ListBox and rebuilt by every
        /// load.
        /// </summary>
        private ObservableCollection<InfoCalendarModel> _listInfoCalendar;
        private ListBox _lsbInformation;
        private ScrollContentPresenter _scrollContentPresenter;

        #region Dependency Properties

        /// <summary>
        /// The default of 24 holds until CalcItemHeight fits rows to the viewport height.
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(QuaberixInfoCalendar),new PropertyMetadata(24d));

        public static readonly DependencyProperty TitleForegroundProperty =
            DependencyProperty.Register("TitleForeground", typeof(SolidColorBrush), typeof(QuaberixInfoCalendar),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(163, 163, 163))));

        public static readonly DependencyProperty TitleBackgroundProperty =
            DependencyProperty.Register("TitleBackground", typeof(SolidColorBrush), typeof(QuaberixInfoCalendar),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(37, 37, 39))));

        public static readonly DependencyProperty ItemSelectedBackgroundProperty =
            DependencyProperty.Register("ItemSelectedBackground", typeof(SolidColorBrush), typeof(QuaberixInfoCalendar),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(31, 56, 89))));

        public static readonly DependencyProperty ItemMouseOverBackgroundProperty =
            DependencyProperty.Register("ItemMouseOverBackground", typeof(SolidColorBrush), typeof(QuaberixInfoCalendar),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(17, 36, 55))));

        public static readonly DependencyProperty SourceForegroundProperty =
            DependencyProperty.Register("SourceForeground", typeof(SolidColorBrush), typeof(QuaberixInfoCalendar),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(163, 163, 163))));

        public static readonly DependencyProperty ShowTitleProperty =
            DependencyProperty.Register("ShowTitle", typeof(Visibility), typeof(QuaberixInfoCalendar), new PropertyMetadata(Visibility.Visible));

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        [Description("标题前景色")]
        public SolidColorBrush TitleForeground
        {
            get { return (SolidColorBrush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        [Description("标题背景色")]
        public SolidColorBrush TitleBackground
        {
            get { return (SolidColorBrush)GetValue(TitleBackgroundProperty); }
            set { SetValue(TitleBackgroundProperty, value); }
        }

        [Description("选中背景色")]
        public SolidColorBrush ItemSelectedBackground
        {
            get { return (SolidColorBrush)GetValue(ItemSelectedBackgroundProperty); }
            set { SetValue(ItemSelectedBackgroundProperty, value); }
        }

        [Description("鼠标移入背景色")]
        public SolidColorBrush ItemMouseOverBackground
        {
            get { return (SolidColorBrush)GetValue(ItemMouseOverBackgroundProperty); }
            set { SetValue(ItemMouseOverBackgroundProperty, value); }
        }

        [Description("来源前景色")]
        public SolidColorBrush SourceForeground
        {
            get { return (SolidColorBrush)GetValue(SourceForegroundProperty); }
            set { SetValue(SourceForegroundProperty, value); }
        }

        [Description("是否显示标题")]
        public Visibility ShowTitle
        {
            get { return (Visibility)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }
        #endregion

        /// <summary>
        /// Points the default style key at this type so its own template applies, and gives
        /// Background and Foreground dark-theme defaults for this control only.
        /// </summary>
        static QuaberixInfoCalendar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixInfoCalendar), new FrameworkPropertyMetadata(typeof(QuaberixInfoCalendar)));
            BackgroundProperty.OverrideMetadata(typeof(QuaberixInfoCalendar), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(28, 28, 30))));
            ForegroundProperty.OverrideMetadata(typeof(QuaberixInfoCalendar), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(225, 225, 225))));
        }

        public QuaberixInfoCalendar()
        {
            this._listInfoCalendar = new ObservableCollection<InfoCalendarModel>();

            // In the designer the constructor stops here, so the instance is never subscribed to
            // UcfContext.EventAggregator.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            UcfContext.EventAggregator.Subscribe(this);
        }

        #region Overrides

        /// <summary>
        /// Resolves and binds the template parts first, then starts a load with isTimerRefresh
        /// false, so an empty result clears the list.
        /// </summary>
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);

            Init_Template_Part();

            UpddateSourceDatagrid();
        }

        private void Init_Template_Part()
        {
            this._lsbInformation = this.FindFirstVisualChild<ListBox>("PART_lsbInformation");
            this._scrollContentPresenter = this.FindFirstVisualChild<ScrollContentPresenter>("PART_ScrollContentPresenter");

            // If either part is missing, the list is not bound, no row height is computed and
            // OnConnected is not subscribed, so reconnects will not trigger reloads.
            if (this._lsbInformation == null || this._scrollContentPresenter == null)
            {
                return;
            }

            this._lsbInformation.ItemsSource = this._listInfoCalendar;

            CalcItemHeight(this._scrollContentPresenter.ActualHeight);

            QuaberixContext.QuoteAdapter.OnConnected += this.OnQuoteServerConnected;
        }

        /// <summary>
        /// Queues RefreshSource on this control's Dispatcher, so the reload and its collection
        /// changes run on the UI thread whichever thread raises OnConnected.
        /// </summary>
        private void OnQuoteServerConnected(object sender, Common.Models.ServerInfo status,Common.Models.SessionStatus session)
        {
            Dispatcher.BeginInvoke(new Action(this.RefreshSource), new object[0]);
        }

        /// <summary>
        /// Fits a whole number of rows near 26 units tall into the viewport: 130 gives 5 rows of
        /// 26, and 100 gives 3.85, which rounds to 4 rows of 25. Below about 13 the count rounds to
        /// 0 and ItemHeight is left unchanged.
        /// </summary>
        private void CalcItemHeight(double ownHeight)
        {
            var cnt = Convert.ToInt32(Math.Round(ownHeight / 26d ));
            if (cnt < 1)
            {
                return;
            }
            this.ItemHeight = ownHeight / cnt;
        }

        /// <summary>
        /// Skipped while the component is inactive; passes true so an empty result keeps the rows
        /// already shown.
        /// </summary>
        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            if (!this.IsActived)
            {
                return;
            }

            UpddateSourceDatagrid(true);
        }

        /// <summary>
        /// Before the template parts are found the presenter is null and no refit happens.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            if (this._scrollContentPresenter != null)
            {
                CalcItemHeight(this._scrollContentPresenter.ActualHeight);
            }
        }

        /// <summary>
        /// Fetches entries for DateTime.Today on a thread-pool task, then rebuilds the collection
        /// after the await. Because the method is async void, every failure is caught and logged
        /// here rather than reaching the caller.
        /// </summary>
        private async void UpddateSourceDatagrid(bool isTimerRefresh = false)
        {
            try
            {
                if (QuaberixContext.InformationAdapter == null)
                {
                    Adapter.Quote.QuoteAdapterLogger.Logger.LogError(QuaberixInfoCalendar.LoggerName, "IUV数据适配器初始化失败。");
                    return;
                }

                var value = await Task.Run(() => QuaberixContext.InformationAdapter.GetCalendarList(DateTime.Today));

                // A null response, null Data or zero entries counts as empty: a manual load clears
                // the list, while a timer load leaves the previous rows in place.
                if (value == null || value.Data == null || value.Data.Count == 0)
                {
                    if (!isTimerRefresh)
                    {
                        this._listInfoCalendar.Clear();
                    }
                    return;
                }

                // Clearing happens only after a non-empty result, so a failed or thrown fetch
                // never removes rows that are already shown.
                this._listInfoCalendar.Clear();

                foreach (var item in value.Data)
                {
                    // Each entry is copied into a new model, with the source's Content field
                    // stored as Info.
                    this._listInfoCalendar.Add(new InfoCalendarModel()
                    {
                        Date = item.Date,
                        ProdCode = item.ProdCode,
                        ProdName = item.ProdName,
                        Info = item.Content,
                        Type = item.Type,
                    });
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the fetch or the rebuild are logged and leave the list in its
                // current state.
                Adapter.Quote.QuoteAdapterLogger.Logger.LogException(ex, QuaberixInfoCalendar.LoggerName, TORREBEX.Log.AltaVelFormat.Default);
            }
        }

        protected override void OnComponentDeactived(RoutedEventArgs e)
        {
            base.OnComponentDeactived(e);
        }

        protected override void OnComponentActived(RoutedEventArgs e)
        {
            base.OnComponentActived(e);
        }
        #endregion

        /// <summary>
        /// Does not clear the ListBox's ItemsSource; the list simply shows an empty collection
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            this._listInfoCalendar.Clear();

            UcfContext.EventAggregator.Unsubscribe(this);

            QuaberixContext.QuoteAdapter.OnConnected -= this.OnQuoteServerConnected;
        }

        /// <summary>
        /// Parameterless wrapper so that it can be passed as an Action to Dispatcher.BeginInvoke,
        /// always using the manual-load behaviour.
        /// </summary>
        private void RefreshSource()
        {
            UpddateSourceDatagrid(false);
        }
    }
}
