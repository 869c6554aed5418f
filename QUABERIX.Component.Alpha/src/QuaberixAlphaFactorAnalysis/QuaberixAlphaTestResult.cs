/*
 * Shows factor test results for a selection that arrives as a ProviderEvent through the context's
 * event aggregator. The results appear in two lists, group and industry, and in two charts taken
 * from the control template. Assigning a non-null Context subscribes to that event. The Loaded
 * handler runs once: it creates a context if none was set, which also subscribes, and it finds the
 * chart parts and the two radio buttons. Each event cancels the previous event's token, reloads
 * the list behind the checked radio button, clears the other list and reloads both charts by the
 * selection's Id. The other list is fetched later by its button's Checked handler using the stored
 * selection, and results are patched into the existing collections instead of replacing them.
 */
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Controls;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis
{
    /// <summary>
    /// The chart parts are looked up by these names in the Loaded handler, not in OnApplyTemplate,
    /// so the chart fields stay null until the control has loaded.
    /// </summary>
    [TemplatePart(Name = "PART_Chart", Type = typeof(ResultChartUC))]
    [TemplatePart(Name = "PART_RateChart", Type = typeof(RateChartUC))]
    [TemplatePart(Name = "PART_GroupHsDataGrid", Type = typeof(HsDataGrid))]
    public class QuaberixAlphaTestResult : ComponentBase
    {
        /// <summary>
        /// Each non-null value subscribes again, on that context's aggregator, through
        /// OnContextChanged and RegisterContext; a null value changes nothing.
        /// </summary>
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(FactorAnalysisContext), typeof(QuaberixAlphaTestResult), new PropertyMetadata(null, OnContextChanged));

        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var resultAnalysis = d as QuaberixAlphaTestResult;

            if (e.NewValue == null) return;

            resultAnalysis.RegisterContext();
        }

        /// <summary>
        /// 组合因子——测试结果列表
        /// </summary>
        public ObservableCollection<TestResultModel> TestForGroupSource
        {
            set
            {
                SetValue(() => TestForGroupSource, value);
            }
            get
            {
                return GetValue(() => TestForGroupSource);
            }
        }
        /// <summary>
        /// 业务因子——测试结果列表
        /// </summary>
        public ObservableCollection<TestResultModel> TestForBusinessSource
        {
            set
            {
                SetValue(() => TestForBusinessSource, value);
            }
            get
            {
                return GetValue(() => TestForBusinessSource);
            }
        }

        /// <summary>
        /// Points the default style key at this type so the theme style, and with it the template
        /// holding the PART_ elements, is applied.
        /// </summary>
        static QuaberixAlphaTestResult()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixAlphaTestResult), new FrameworkPropertyMetadata(typeof(QuaberixAlphaTestResult)));
        }
        /// <summary>
        /// Replaced on every provider event, so the token handed to the chart reloads always
        /// belongs to the newest event.
        /// </summary>
        private System.Threading.CancellationTokenSource cancellationTokenSource = new System.Threading.CancellationTokenSource();
        private HsListBox listBox;
        private ResultChartUC resultChartUC;
        private RateChartUC rateChartUC;
        private HsDataGrid groupHsDataGrid;

        /// <summary>
        /// Both lists start empty and non-null, because ReLoadData and the reload methods call
        /// Clear on them directly.
        /// </summary>
        public QuaberixAlphaTestResult()
        {
            TestForGroupSource = new ObservableCollection<TestResultModel>();
            TestForBusinessSource = new ObservableCollection<TestResultModel>();
        }

        private void RegisterContext()
        {

            // Every published selection drives a full refresh. The previous source is cancelled
            // before a new one is made, so a chart load started for an older selection sees its
            // token cancelled once a newer selection arrives.
            Context.EventAggregatorService
                .GetEvent<Common.EventAggregatorService.Event.ProviderEvent<FactorAnalysisTestModel>>()
                .Subscribe(c =>
                {

                    cancellationTokenSource.Cancel();
                    cancellationTokenSource = new System.Threading.CancellationTokenSource();

                    ReLoadData(c);
                    // The chart loads only when its part was found and the selection has a
                    // non-empty Id. A null selection, a missing Id, or an event that arrives
                    // before Loaded has located the part all go to the else branch, which clears
                    // any chart and logs the failure.
                    if (rateChartUC != null && c != null && !string.IsNullOrEmpty(c.Id))
                    {

                        rateChartUC.ReLoadChart(c.Id, cancellationTokenSource.Token);

                    }
                    else
                    {
                        if (rateChartUC != null)
                        {
                            rateChartUC.Clear();
                        }
                        UcfContext.LogError("更新页面视图失败");


                    }
                    // The result chart follows the same rule, checked separately: a missing rate
                    // chart does not stop this one from loading, and each failure logs its own
                    // error.
                    if (resultChartUC != null && c != null && !string.IsNullOrEmpty(c.Id))
                    {
                        resultChartUC.ReLoadChart(c.Id, cancellationTokenSource.Token);

                    }
                    else
                    {
                        if (resultChartUC != null)
                        {
                            resultChartUC.Clear();
                        }
                        UcfContext.LogError("更新页面视图失败");


                    }
                });
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Removing the handler before adding it keeps a single handler even when the template
            // is applied more than once.
            this.Loaded -= QuaberixAlphaTestResult_Loaded;
            this.Loaded += QuaberixAlphaTestResult_Loaded;
        }

        /// <summary>
        /// Fire-and-forget: ReLoadData does not wait for it. A null model skips the fetch. An error
        /// result is shown through NeedShowErrorInfo and empties the list; otherwise the group rows
        /// are patched in place.
        /// </summary>
        private async void ReloadGroup(FactorAnalysisTestModel model)
        {
            if (model == null) return;
            var industry = await Context.FactorAnalysisService.GetGroupTestResult(_currentMode);

            if (!NeedShowErrorInfo(industry))
            {
                UpdateViewSource(this.TestForGroupSource, industry.Data);
            }
            else
            {
                this.TestForGroupSource.Clear();
            }
        }
        /// <summary>
        /// Same flow as ReloadGroup, but for the industry list, fetched for the given model.
        /// </summary>
        private async void ReloadIndustry(FactorAnalysisTestModel model)
        {
            if (model == null) return;
            var industry = await Context.FactorAnalysisService.GetIndustryTestResult(model);

            if (!NeedShowErrorInfo(industry))
            {
                UpdateViewSource(this.TestForBusinessSource, industry.Data);
            }
            else
            {
                this.TestForBusinessSource.Clear();
            }
        }
        /// <summary>
        /// _isLoaded makes the Loaded setup run once even if Loaded fires again. _currentMode holds
        /// the last non-null selection so the radio button handlers can fetch after a tab switch.
        /// </summary>
        bool _isLoaded = false;
        QuaberixRadioButton _industryRB;
        QuaberixRadioButton _groupRB;
        FactorAnalysisTestModel _currentMode;
        private void QuaberixAlphaTestResult_Loaded(object sender, RoutedEventArgs e)
        {

            if (_isLoaded) return;
            _isLoaded = true;

            // Assigning a new context here raises OnContextChanged, which subscribes to the
            // provider event.
            if (Context == null) Context = new FactorAnalysisContext();

            resultChartUC = VisualTreeOper.FindFirstVisualChild<ResultChartUC>(this, "PART_Chart");

            rateChartUC = VisualTreeOper.FindFirstVisualChild<RateChartUC>(this, "PART_RateChart");

            // The null checks on both buttons keep one Checked handler per button.
            if (_industryRB == null)
            {
                _industryRB = VisualTreeOper.FindFirstVisualChild<QuaberixRadioButton>(this, "PART_Indus");

                if (_industryRB != null)
                {
                    _industryRB.Checked += async (s, a) =>
                         {
                             if (_currentMode == null) return;

                             // A non-empty list means this selection was already loaded.
                             // ReLoadData empties the unchecked tab's list on each new selection,
                             // so the first switch to that tab after a change fetches once, and
                             // later switches reuse the rows.
                             if (TestForBusinessSource != null && TestForBusinessSource.Count > 0) return;
                             ReloadIndustry(_currentMode);

                         };

                }
            }
            if (_groupRB == null)
            {
                _groupRB = VisualTreeOper.FindFirstVisualChild<QuaberixRadioButton>(this, "PART_Group");

                if (_groupRB != null)
                {
                    _groupRB.Checked += async (s, a) =>
                     {
                         if (_currentMode == null) return;

                         if (TestForGroupSource != null && TestForGroupSource.Count > 0) return;

                         ReloadGroup(_currentMode);
                     };
                }
            }
        }



        /// <summary>
        /// A width of 1310 or more hides the scrollbar; 1309 shows it. Hidden keeps the scrollbar's
        /// layout space, unlike Collapsed.
        /// </summary>
        private void Scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var scroll = sender as System.Windows.Controls.Primitives.ScrollBar;

            if (scroll == null) return;

            if (scroll.ActualWidth >= 1310)
            {
                scroll.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                scroll.Visibility = System.Windows.Visibility.Visible;

            }
        }

        private async void ReLoadData(FactorAnalysisTestModel model)
        {
            // A null selection empties both lists and leaves the previous _currentMode in place.
            if (model == null)
            {
                TestForGroupSource.Clear();
                TestForBusinessSource.Clear();
                return;
            }
            _currentMode = model;
            // Only the currently checked tab is fetched. The other loads through its Checked
            // handler, which sees the cleared list and the stored selection.
            if (_groupRB != null && _groupRB.IsChecked == true)
            {
                ReloadGroup(model);
            }
            else
            {
                TestForGroupSource.Clear();
            }
            if (_industryRB != null && _industryRB.IsChecked == true)
            {
                ReloadIndustry(model);

            }
            else
            {
                TestForBusinessSource.Clear();
            }

        }

        /// <summary>
        /// Reconciles viewSource with result without replacing the collection. With 5 rows and 3
        /// results, the last 2 rows are removed and rows 0 to 2 are overwritten. With 2 rows and 4
        /// results, rows 0 and 1 are overwritten and results 2 and 3 are appended.
        /// </summary>
        private void UpdateViewSource(ObservableCollection<TestResultModel> viewSource, List<TestResultModel> result)
        {
            if (viewSource == null) viewSource = new ObservableCollection<TestResultModel>();

            // A null or empty result empties the view.
            if (result == null || result.Count <= 0)
            {
                viewSource.Clear();
                return;
            }
            var min = 0;
            if (result.Count < viewSource.Count)
            {
                var count = viewSource.Count - result.Count;
                for (int k = 0; k < count; k++)
                {
                    viewSource.RemoveAt(viewSource.Count - 1);
                }
            }

            // After trimming, min is the number of rows that can be overwritten in place; indexes
            // from min on become new rows.
            min = viewSource.Count;

            for (int i = 0; i < result.Count; i++)
            {
                if (i >= min)
                {
                    viewSource.Add(result[i]);
                    continue;
                }
                // The existing objects are kept and their fields copied, so the collection raises
                // no replace events for these rows. Only the fields listed here are transferred.
                viewSource[i].DateTime = result[i].DateTime;
                viewSource[i].GroupSort = result[i].GroupSort;
                viewSource[i].Id = result[i].Id;
                viewSource[i].IR = result[i].IR;
                viewSource[i].MaxBack = result[i].MaxBack;

                viewSource[i].Q1ForBack = result[i].Q1ForBack;
                viewSource[i].Q1ForRate = result[i].Q1ForRate;
                viewSource[i].Q1ForYear = result[i].Q1ForYear;
                viewSource[i].Q2ForBack = result[i].Q2ForBack;
                viewSource[i].Q2ForRate = result[i].Q2ForRate;
                viewSource[i].Q2ForYear = result[i].Q2ForYear;
                viewSource[i].Q3ForYear = result[i].Q3ForYear;
                viewSource[i].Q3ForBack = result[i].Q3ForBack;
                viewSource[i].Q3ForRate = result[i].Q3ForRate;
                viewSource[i].Q4ForYear = result[i].Q4ForYear;
                viewSource[i].Q4ForBack = result[i].Q4ForBack;
                viewSource[i].Q4ForRate = result[i].Q4ForRate;
                viewSource[i].Q5ForYear = result[i].Q5ForYear;
                viewSource[i].Q5ForBack = result[i].Q5ForBack;
                viewSource[i].Q5ForRate = result[i].Q5ForRate;
                viewSource[i].YearRate = result[i].YearRate;
            }
        }



        /// <summary>
        /// Returns true after showing the error text in an error message box when the result has an
        /// error. Callers then clear their list instead of reading Data.
        /// </summary>
        private bool NeedShowErrorInfo<T>(Result<T> result)
        {
            if (result.HasError)
            {
                this.Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", result.ErrorInfo);
                return true;
            }
            return false;
        }

    }
}
