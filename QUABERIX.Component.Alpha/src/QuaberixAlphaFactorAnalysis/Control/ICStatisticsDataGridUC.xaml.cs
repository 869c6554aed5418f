/*
 * A grid of IC statistics for one analysis batch. The constructor creates the row collection, and
 * the first Loaded event binds the grid to it. After a Context is set, each ProviderEvent
 * publication calls ReLoadChart with the model's Id. That method clears the rows, fetches the IC
 * counts, ignores superseded responses, and appends one ICCountViewModel per returned entry.
 */
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// 收益统计表格
    /// </summary>
    public partial class ICStatisticsDataGridUC : UserControl
    {
        private bool _isLoaded = false;
        public ICStatisticsDataGridUC()
        {
            InitializeComponent();
            // Created here so reloads can fill it before the control loads; the grid is bound to
            // whatever instance the property holds at first load, and later replacements are not
            // rebound.
            ICCountSource = new ObservableCollection<ICCountViewModel>();
            this.Loaded += (s, e) =>
            {
                // Loaded may fire again on re-entry into the visual tree, so the grid is bound
                // only once.
                if (_isLoaded) return;
                _isLoaded = true;

                countdataGrid.ItemsSource = ICCountSource;
            };
        }
        #region Properties

        #region ICCountSource
        /// <summary>
        /// 收益统计数据源
        /// </summary>
        public ObservableCollection<ICCountViewModel> ICCountSource
        {
            get { return (ObservableCollection<ICCountViewModel>)GetValue(ICCountSourceProperty); }
            set { SetValue(ICCountSourceProperty, value); }
        }

        public static readonly DependencyProperty ICCountSourceProperty =
            DependencyProperty.Register("ICCountSource",
                typeof(ObservableCollection<ICCountViewModel>),
                typeof(ICStatisticsDataGridUC),
                new PropertyMetadata(null));
        #endregion

        #region Context
        /// <summary>
        /// 配置文件与默认样式存储
        /// </summary>
        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context",
                         typeof(FactorAnalysisContext),
                         typeof(ICStatisticsDataGridUC),
                         new PropertyMetadata(null,
                             new PropertyChangedCallback(OnContextChanged)));

        /// <summary>
        /// Each non-null Context assignment adds another subscription to the provider event; the
        /// old context's subscription is never removed, but only the latest one reloads the
        /// table.
        /// </summary>
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ICStatisticsDataGridUC hs)) return;

            if (e.NewValue == null) return;

            hs.RegisterContext();
        }
        /// <summary>
        /// Same scheme as the chart: each RegisterContext takes a new number, and only the
        /// subscription holding the latest number reloads.
        /// </summary>
        private int _contextVersion = 0;

        private void RegisterContext()
        {
            var version = ++_contextVersion;
            Context.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<FactorAnalysisTestModel>>()
                .Subscribe((c) =>
                {
                    if (version != _contextVersion) return;
                    ReLoadChart(c.Id);
                });
        }
        #endregion

        #endregion
        #region  Load Data
        private int _reloadVersion = 0;
        /// <summary>重新加载图表</summary>
        public async void ReLoadChart(string batchId)
        {
            // Rows are cleared before the id check, so an empty id empties the table and old rows
            // vanish while a new batch loads.
            ICCountSource?.Clear();
            // Example: call A clears and takes 1, call B clears and takes 2; A's late response
            // fails the check, so only B's rows are added and the two batches never mix.
            var version = ++_reloadVersion;
            if (string.IsNullOrEmpty(batchId)) return;
            try
            {
                var icCounts = await Context.FactorAnalysisService.GetICCountInfo(batchId);
                if (version != _reloadVersion) return;
                if (icCounts.HasError)
                {
                    Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", icCounts.ErrorInfo);
                    return;
                }
                // Missing data or an absent ICCount list leaves the table empty without a message.
                if (icCounts != null && icCounts.Data != null && icCounts.Data.ICCount != null)
                {
                    foreach (var item in icCounts.Data.ICCount)
                    {
                        // Entries are copied in source order, and each Add notifies the bound
                        // grid, so rows appear one at a time.
                        var count = new ICCountViewModel();
                        count.DateTime = item.DateTime;
                        count.ICIR = item.ICIR;
                        count.ICMean = item.ICMean;
                        count.RankICIR = item.RankICIR;
                        count.RankICMean = item.RankICMean;
                        count.SignificantRatio = item.SignificantRatio;
                        count.ValueMean = item.ValueMean;
                        count.ValueMeanAbs = item.ValueMeanAbs;
                        ICCountSource.Add(count);
                    }
                }
            }
            catch (Exception ex)
            {
                Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", ex.Message);
            }
        }
        #endregion
    }
}
