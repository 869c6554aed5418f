/*
 * Lists per-industry IC statistics for a factor-test batch in a data grid. Assigning Context
 * subscribes to provider events, and each event's model Id is passed to ReLoadChart. ReLoadChart
 * clears the bound collection, awaits IC count info for that batch and adds one ICIndViewModel per
 * ICIndustry entry. Version counters let only the newest subscription and the newest load fill the
 * rows.
 */
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.EventAggregatorService.Event;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    public partial class IndustryICStatisticsDataGridUC : UserControl
    {
        /// <summary>
        /// Set to an empty collection in the constructor. That instance becomes the grid's
        /// ItemsSource on first load, so rows must be changed through it, since assigning a new
        /// collection does not rebind the grid.
        /// </summary>
        public static readonly DependencyProperty ICIndSourceProperty =
            DependencyProperty.Register("ICIndSource", typeof(ObservableCollection<ICIndViewModel>), typeof(IndustryICStatisticsDataGridUC), new PropertyMetadata(null));

        /// <summary>
        /// Ensures ItemsSource is assigned only once, even though Loaded can fire again.
        /// </summary>
        private bool _isLoaded = false;
        private int _contextVersion = 0;
        /// <summary>
        /// Each ReLoadChart takes the next value. A load that finds a different value after its
        /// await was overtaken, so it returns without adding rows and an older batch's rows never
        /// join a newer one.
        /// </summary>
        private int _loadVersion = 0;

        public IndustryICStatisticsDataGridUC()
        {
            InitializeComponent();
            ICIndSource = new ObservableCollection<ICIndViewModel>();
            Loaded += (s, e) =>
            {
                if (_isLoaded) return;
                _isLoaded = true;
                indusdataGrid.ItemsSource = ICIndSource;
            };
        }

        public ObservableCollection<ICIndViewModel> ICIndSource
        {
            get { return (ObservableCollection<ICIndViewModel>)GetValue(ICIndSourceProperty); }
            set { SetValue(ICIndSourceProperty, value); }
        }

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(FactorAnalysisContext), typeof(IndustryICStatisticsDataGridUC), new PropertyMetadata(null, OnContextChanged));

        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as IndustryICStatisticsDataGridUC;
            // A null context is ignored. Each non-null assignment adds a subscription, and only the
            // one from the latest assignment reloads the table.
            if (e.NewValue == null) return;
            control.RegisterContext();
        }
        private void RegisterContext()
        {
            var version = ++_contextVersion;
            Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisTestModel>>().Subscribe(c =>
            {
                if (version != _contextVersion) return;
                ReLoadChart(c.Id);
            });
        }
        public async void ReLoadChart(string batchId)
        {
            var loadVersion = ++_loadVersion;
            // Rows are removed immediately, so a failed, stale or empty load leaves the grid
            // empty.
            ICIndSource?.Clear();
            // An empty batch id ends after clearing, which is the result of an event with no Id.
            if (string.IsNullOrEmpty(batchId))
                return;
            try
            {
                var icCounts = await Context.FactorAnalysisService.GetICCountInfo(batchId);
                if (loadVersion != _loadVersion) return;
                if (icCounts.HasError)
                {
                    Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", icCounts.ErrorInfo);
                    return;
                }

                // Missing data or a null ICIndustry list leaves the grid empty and shows no
                // message.
                if (icCounts != null && icCounts.Data != null &&
                    icCounts.Data.ICIndustry != null)
                {
                    // Rows are copied field by field into new view models in the order the service
                    // returned them. The service's items are not placed in the grid themselves.
                    foreach (var item in icCounts.Data.ICIndustry)
                    {
                        var data = new ICIndViewModel();
                        data.IndustryCode = item.IndustryCode;
                        data.IndustryName = item.IndustryName;
                        data.ICIR = item.ICIR;
                        data.ICMean=item.ICMean;
                        data.RankICIR=item.RankICIR;
                        data.RankICMean=item.RankICMean;
                        data.SignificantRatio=item.SignificantRatio;
                        data.ValueMean=item.ValueMean;
                        data.ValueMeanAbs= item.ValueMeanAbs;
                        ICIndSource.Add(data);
                    }
                }
            }
            catch (Exception ex)
            {
                // ReLoadChart is async void, so exceptions are shown in an error dialog here
                // rather than escaping to the synchronization context.
                Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", ex.Message);
            }
        }
    }
}
