/*
 * Hosts a scene-analysis panel that compares benchmark and strategy returns over the backtest
 * results of a selected model. Backtest results arrive through an event-aggregator subscription
 * and are added to the model list; choosing a model, profit group or period calls ReLoad, which
 * queries backtest details and refreshes the evaluation row, the scene statistics table and the
 * chart. Scene definitions are loaded from the data service into a collection shared by the scene
 * combo box and the detail grid, and selecting a scene recomputes only the statistics. Template
 * parts are found after Loaded, so the grids and chart get their sources only once the control is
 * on screen.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.Common.EventAggregatorService.Event;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.ViewModel;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock
{
    #region QuaberixAlphaQuantSceneAnalysis
    /// <summary>
    /// Templated control whose dependency-property callbacks drive the data loads, so assigning
    /// SelectedModelItem, ProfitPosition, ProfitPeriod or SelectedSceneInfo triggers a service
    /// query.
    /// </summary>
    public class QuaberixAlphaQuantSceneAnalysis : ComponentBase
    {
        private const string NullStr = "0";

        public static readonly DependencyProperty SelectedModelItemProperty = DependencyProperty.Register("SelectedModelItem", typeof(BackTestModelInfo), typeof(QuaberixAlphaQuantSceneAnalysis),
               new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedModelItemChanged));
        public BackTestModelInfo SelectedModelItem
        {
            get { return (BackTestModelInfo)GetValue(SelectedModelItemProperty); }
            set { SetValue(SelectedModelItemProperty, value); }
        }
        /// <summary>
        /// Applies the model's calculation type first, which may assign ProfitPosition and fire its
        /// own ReLoad, then reloads explicitly. A dependency property only raises its callback when
        /// the value changes, so a model switch runs ReLoad once or twice.
        /// </summary>
        private static void OnSelectedModelItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as QuaberixAlphaQuantSceneAnalysis;
            item.CustomModelType(item.SelectedModelItem?.BackTestResult);
            item.ReLoad(item.ProfitPosition.Key, item.ProfitPeriod);
        }

        /// <summary>
        /// 模型绩效计算类型
        /// </summary>
        /// <param name="backTestResult"></param>
        private void CustomModelType(BackTestResult backTestResult)
        {
            // Leaves ProfitPosition untouched when the result lacks parameters or advanced
            // parameters.
            if (backTestResult == null ||
                   backTestResult.BackTestParameter == null ||
                   backTestResult.BackTestParameter.AdvancedParams == null)
                return;
            // Selects the profit source keyed 0, which is null when the configured list holds no
            // Q1 entry.
            if (backTestResult.BackTestParameter.AdvancedParams.model_calc_type == 1)
            {
                ProfitPosition = ProfitSources.FirstOrDefault(p => p.Key == 0);
            }
            else
            {
                ProfitPosition = ProfitSources.FirstOrDefault(p => p.Key == 0);
            }
        }

        public static readonly DependencyProperty ProfitPositionProperty = DependencyProperty.Register("ProfitPosition", typeof(KeyValueModel), typeof(QuaberixAlphaQuantSceneAnalysis),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnProfitPositionChanged));
        public KeyValueModel ProfitPosition
        {
            get { return (KeyValueModel)GetValue(ProfitPositionProperty); }
            set { SetValue(ProfitPositionProperty, value); }
        }
        /// <summary>
        /// Reloads with the newly selected group key and the current period.
        /// </summary>
        private static void OnProfitPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as QuaberixAlphaQuantSceneAnalysis;
            item.ReLoad(item.ProfitPosition.Key, item.ProfitPeriod);
        }

        /// <summary>
        /// The default is computed once when the type is initialised, since the metadata lives in a
        /// static field, so every instance starts from the same one-year-back date rather than one
        /// relative to its own creation.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(DateTime), typeof(QuaberixAlphaQuantSceneAnalysis),
         new FrameworkPropertyMetadata(DateTime.Now.AddYears(-1), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public DateTime StartTime
        {
            get { return (DateTime)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        /// <summary>
        /// Like StartTime, this default is fixed when the type initialises, not when an instance is
        /// created.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(DateTime), typeof(QuaberixAlphaQuantSceneAnalysis),
         new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public DateTime EndTime
        {
            get { return (DateTime)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public static readonly DependencyProperty ProfitPeriodProperty = DependencyProperty.Register("ProfitPeriod", typeof(int), typeof(QuaberixAlphaQuantSceneAnalysis),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnProfitPeriod));
        public int ProfitPeriod
        {
            get { return (int)GetValue(ProfitPeriodProperty); }
            set { SetValue(ProfitPeriodProperty, value); }
        }
        /// <summary>
        /// Reads the period from e.NewValue. The key still comes from the current ProfitPosition.
        /// </summary>
        private static void OnProfitPeriod(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as QuaberixAlphaQuantSceneAnalysis;
            if (item == null) return;
            item.ReLoad(item.ProfitPosition.Key, (int)e.NewValue);
        }

        public static readonly DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(AlphaContext), typeof(QuaberixAlphaQuantSceneAnalysis),
               new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public AlphaContext Context
        {
            get { return (AlphaContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        public static readonly DependencyProperty SelectedSceneInfoProperty = DependencyProperty.Register("SelectedSceneInfo", typeof(SceneInfo), typeof(QuaberixAlphaQuantSceneAnalysis),
       new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedSceneInfoChanged));
        public SceneInfo SelectedSceneInfo
        {
            get { return (SceneInfo)GetValue(SelectedSceneInfoProperty); }
            set { SetValue(SelectedSceneInfoProperty, value); }
        }
        /// <summary>
        /// Recomputes only the scene statistics table for the new scene. The evaluation row and
        /// chart are left as they are.
        /// </summary>
        private static void OnSelectedSceneInfoChanged(DependencyObject b, DependencyPropertyChangedEventArgs e)
        {
            var item = b as QuaberixAlphaQuantSceneAnalysis;
            if (item == null) return;
            item.InitSceneSurveySource();
        }

        /// <summary>
        /// Points the default style key at this type, so the theme style for this class supplies
        /// the template whose named parts FindVisualChild looks up.
        /// </summary>
        static QuaberixAlphaQuantSceneAnalysis()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixAlphaQuantSceneAnalysis), new FrameworkPropertyMetadata(typeof(QuaberixAlphaQuantSceneAnalysis)));
        }

        #region 数据源

        /// <summary>
        /// 模型信息集合
        /// </summary>
        public ObservableCollection<BackTestModelInfo> ModelInfoCollection { get; set; } = new ObservableCollection<BackTestModelInfo>();

        /// <summary>
        /// 模型回测结果信息
        /// </summary>
        private BackTestResult _currentBackTestResult = null;

        /// <summary>
        /// Profit groups offered for selection. Each Key is used both as the index into
        /// BackTestInfo and, plus one, as the group number sent to the backtest service.
        /// </summary>
        public ObservableCollection<KeyValueModel> ProfitSources { get; set; } = new ObservableCollection<KeyValueModel>();

        /// <summary>
        /// 当前场景日历列表
        /// </summary>
        public ObservableCollection<SceneInfo> SceneCalendarLstSource
        {
            get;
            set;
        }

        /// <summary>
        /// Holds at most one evaluation row, because InitSceneEvaluateSource updates the first item
        /// in place rather than adding another.
        /// </summary>
        public ObservableCollection<SceneEvaluationModel> SceneEvaluateSource
        {
            get;
            set;
        }

        /// <summary>
        /// Row order is fixed by InitializeSceneAnalysisSource, and InitSceneSurveySource writes
        /// rows by position (0 to 10, then 13 to 17). Inserting or reordering rows would put values
        /// under the wrong labels.
        /// </summary>
        public ObservableCollection<SceneAnalysisMode> SceneAnalysisSource
        {
            get;
            set;
        }

        #endregion

        #region 命令

        /// <summary>
        /// Each read builds a new command. The dialog receives the shared scene list, and the new
        /// scene is appended only when the dialog returns true.
        /// </summary>
        public ICommand AddSceneCommand
        {
            get
            {
                return new RelayCommand<object>((ex) =>
                {
                    var ucAddSceneDetail = new AddSceneDetailUC(Context, SceneCalendarLstSource);
                    var result = WindowHelper.ShowDialog(Context.Window, ucAddSceneDetail,
                         "新增场景", "", Visibility.Collapsed);
                    if (result == true)
                    {
                        SceneCalendarLstSource.Add(ucAddSceneDetail.SceneInfo);
                    }
                });
            }
        }

        public ICommand DeleteSceneCommand
        {
            get
            {
                // Removes the scene from the shared list only after the data service reports
                // success. On error the list is unchanged and a message box is shown.
                return new RelayCommand<object>(async (ex) =>
                    {
                        SceneInfo deleteItem = ex as SceneInfo;
                        if (deleteItem == null)
                            return;
                        var result = await Context.DataService.DeleteSceneInfo(deleteItem);
                        if (result.HasError)
                        {
                            this.Context.MessageBox.Show("删除失败");
                        }
                        else
                        {
                            SceneCalendarLstSource.Remove(deleteItem);
                        }
                    });
            }
        }

        #endregion

        /// <summary>
        /// Builds the collections and profit sources before any template exists. Setting
        /// ProfitPosition inside InitProfitScource already calls ReLoad, which does nothing here
        /// because no model is selected yet.
        /// </summary>
        public QuaberixAlphaQuantSceneAnalysis()
        {
            if (Context == null)
                Context = new AlphaContext();
            this.SceneCalendarLstSource = new ObservableCollection<SceneInfo>();
            this.SceneEvaluateSource = new ObservableCollection<SceneEvaluationModel>();
            this.SceneAnalysisSource = new ObservableCollection<SceneAnalysisMode>();
            InitProfitScource();

            // The error event may be raised off the UI thread, so the message box is marshalled
            // through the Dispatcher when needed.
            Context.BackTestErrorEventHandler += new BackTestErrorEvent((s, e) =>
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => {
                        Context.MessageBox.Show(e);
                    }));
                }
                else
                {
                    Context.MessageBox.Show(e);
                }
            });
        }

        private QuaberixAlphaChart _alphaChart = null;
        private ColorTableHelper _colorTable = new ColorTableHelper();

        private int _primaryKey = 0;

        private bool _isLoad = false;
        private bool _initChartScuess = false;
        /// <summary>
        /// The Loaded handler is attached here rather than in the constructor, so it is registered
        /// once per template application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.Loaded += QuaberixAlphaQuantModel_Loaded;

        }

        private bool _isLoaded = false;
        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree. The flag keeps the
        /// subscriptions from being registered twice.
        /// </summary>
        private async void QuaberixAlphaQuantModel_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            // Published backtest results are marshalled onto the UI thread before LinkData touches
            // the bound collections.
            Context.EventAggregatorService.GetEvent<ProviderEvent<BackTestResult>>().Subscribe((message) =>
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        LinkData(message);
                    }), null);
                }
                else
                {
                    LinkData(message);
                }
            });
            // A Refresh notification reloads the scene list. Other update types are ignored.
            Context.EventAggregatorService.GetEvent<ProviderEvent<EventAggregateUpdateType>>().Subscribe(async m =>
            {
                if (m == EventAggregateUpdateType.Refresh)
                {
                    LoadSceneInfo();
                }
            });
            // LoadSceneInfo is async void, so it returns at its first await and FindVisualChild
            // runs next. Because the method clears and refills the same collection instead of
            // replacing it, grids bound later still see the items that arrive.
            LoadSceneInfo();
            FindVisualChild();
        }

        private HsComboBox _sceneComboBox = null;
        private HsDataGrid _sceneDetailDataGrid = null;
        private HsDataGrid _sceneSurveyDataGrid = null;

        /// <summary>
        /// Reuses the existing collection instance because the combo box and detail grid hold it as
        /// their ItemsSource. On a query error the list stays empty and SelectedSceneInfo becomes
        /// null.
        /// </summary>
        private async void LoadSceneInfo()
        {
            if (this.SceneCalendarLstSource == null)
                this.SceneCalendarLstSource = new ObservableCollection<SceneInfo>();
            else
                this.SceneCalendarLstSource.Clear();
            var lsScene = await this.Context.DataService.QuerySceneInfo();
            if (!lsScene.HasError)
            {
                foreach (var item in lsScene.Data)
                {
                    SceneCalendarLstSource.Add(item);
                }
            }
            else
                this.Context.Log.LogError(lsScene.ErrorInfo);
            // The combo box is only known after FindVisualChild. When the query finishes after
            // that call, the first entry is selected visually.
            if (_sceneComboBox != null)
                _sceneComboBox.SelectedIndex = 0;
            // Assigning the first scene triggers InitSceneSurveySource through the property
            // callback, but only if it differs from the current value.
            SelectedSceneInfo = SceneCalendarLstSource.FirstOrDefault();
        }

        private AlphaLoadingWait _loading = null;
        private bool _isRunning = false;
        /// <summary>
        /// The setter shows or hides the loading indicator found by FindVisualChild, so it relies
        /// on that lookup having run.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                _isRunning = value;
                if (_isRunning)
                {
                    _loading.Visibility = System.Windows.Visibility.Visible;
                }
                else
                    _loading.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Looks up named template parts and binds them to the shared collections. The scene table
        /// is reset to zero rows before it is bound.
        /// </summary>
        private void FindVisualChild()
        {
            _alphaChart = this.FindFirstVisualChild<QuaberixAlphaChart>("PART_AlphaChart");
            var selectedModelControl = this.FindFirstVisualChild<HsComboBox>("PART_Model");
            if (selectedModelControl != null)
                selectedModelControl.ItemsSource = ModelInfoCollection;
            _sceneComboBox = this.FindFirstVisualChild<HsComboBox>("PART_cmbScene");
            if (_sceneComboBox != null)
                _sceneComboBox.ItemsSource = SceneCalendarLstSource;

            _sceneDetailDataGrid = this.FindFirstVisualChild<HsDataGrid>("PART_SceneDetail");
            if (_sceneDetailDataGrid != null)
                _sceneDetailDataGrid.ItemsSource = SceneCalendarLstSource;

            _sceneSurveyDataGrid = this.FindFirstVisualChild<HsDataGrid>("PART_SceneSurveyDataGrid");
            InitializeSceneAnalysisSource();
            if (_sceneSurveyDataGrid != null)
                _sceneSurveyDataGrid.ItemsSource = SceneAnalysisSource;
            _loading = this.FindFirstVisualChild<AlphaLoadingWait>("loading");
        }

        /// <summary>
        /// Fills the fixed row layout with "0" values. Row 11 is a heading with no values, and row
        /// 12 is hidden and never written by InitSceneSurveySource.
        /// </summary>
        private void InitializeSceneAnalysisSource()
        {
            if (this.SceneAnalysisSource == null)
                this.SceneAnalysisSource = new ObservableCollection<SceneAnalysisMode>();
            else
                this.SceneAnalysisSource.Clear();
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "当前场景持续期", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "场景数量", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "场景周期数", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "场景长度比例", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "场景平均持续期", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "场景最长持续期", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "  起始周期", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "  结束周期", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "场景最短持续期", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "  起始周期", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "  结束周期", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "样本指数概况", });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "  周期市值权重收益", Fall = "0", Rise = "0", RowVisiblity = Visibility.Collapsed });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "  周期等权重收益", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "  最大周期收益", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "  最小周期收益", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "  上涨区间占比", Fall = "0", Rise = "0" });
            SceneAnalysisSource.Add(new SceneAnalysisMode() { Name = "  下跌区间占比", Fall = "0", Rise = "0" });
        }

        /// <summary>
        /// Refetches details for the selected model, group and period. It returns without change
        /// when no model is selected, the group key is 5 or more, or BackTestInfo has no entry at
        /// that key.
        /// </summary>
        private async void InitSceneSurveySource()
        {
            if (SelectedModelItem == null ||
                SelectedModelItem.BackTestResult == null ||
                ProfitPosition.Key >= 5 ||
                SelectedModelItem.BackTestResult.BackTestInfo.Count <= ProfitPosition.Key)
                return;
            var backtestInfo = SelectedModelItem.BackTestResult.BackTestInfo[ProfitPosition.Key];
            // The group argument is the key plus one, so key 0 asks for group 1. The dates come
            // from the backtest parameters, not from StartTime and EndTime.
            var backtestDetails = (await Context.BackTestService.GetBackTestResult(backtestInfo.BackTestID, ProfitPosition.Key + 1, ProfitPeriod, SelectedModelItem.BackTestResult.BackTestParameter.StartDate, SelectedModelItem.BackTestResult.BackTestParameter.EndDate, 0));
            if (backtestDetails == null)
                return;
            InitSceneSurveySource(SelectedModelItem.BackTestResult, backtestDetails);
        }

        /// <summary>
        /// Turns the trends computed for the current scene into table rows, with rise and fall
        /// figures side by side. Example with trends Fall(3 points), Rise(5), Fall(2) and SumPoint
        /// 10: row 0 gets Fall "2", row 1 gets Fall "2" and Rise "1", row 2 gets "5" and "5", row 3
        /// gets 0.5 and 0.5, row 4 gets 2.5 and 5, row 5 gets "3" and "5", and row 8 gets "2" and
        /// "5".
        /// </summary>
        private void InitSceneSurveySource(BackTestResult result, System.Collections.Generic.List<BackTestDetails> backtestDetails)
        {
            var currentSceneInfo = SelectedSceneInfo;
            var lsTrend = Context.CalculateService.AnalysisTrend(result, currentSceneInfo, backtestDetails);
            // With no trends the table is reset to zeros instead of keeping the previous scene's
            // values.
            if (lsTrend == null || lsTrend.Count <= 0)
            {
                InitializeSceneAnalysisSource();
                return;
            }
            if (SceneAnalysisSource.Count <= 0)
                return;
            // Row 0 describes only the latest trend: its point count goes in its own direction's
            // column and the other column is set to "0".
            var currenntLast = lsTrend.Last();

            if (currenntLast.Direction == Direction.Fall)
            {
                SceneAnalysisSource[0].Fall = (currenntLast.ContainPointCount).ToString();
                SceneAnalysisSource[0].Rise = "0";
            }
            else
            {
                SceneAnalysisSource[0].Rise = (currenntLast.ContainPointCount).ToString();
                SceneAnalysisSource[0].Fall = "0";
            }
            // These flags guard every later row. A direction with no trends gets "0" rather than
            // running Max, Min or an average over an empty set.
            var exitsFall = lsTrend.Any(a => a.Direction == Direction.Fall);
            var exitsRise = lsTrend.Any(a => a.Direction == Direction.Rise);

            SceneAnalysisSource[1].Fall = exitsFall ? lsTrend.Where(x => x.Direction == Direction.Fall)?.Count().ToString() : "0";
            SceneAnalysisSource[1].Rise = exitsRise ? lsTrend.Where(x => x.Direction == Direction.Rise)?.Count().ToString() : "0";

            SceneAnalysisSource[2].Fall = exitsFall ? lsTrend.Where(a => a.Direction == Direction.Fall)?.Sum(x => x.ContainPointCount).ToString() : "0";
            SceneAnalysisSource[2].Rise = exitsRise ? lsTrend.Where(a => a.Direction == Direction.Rise).Sum(x => x.ContainPointCount).ToString() : "0";

            // The share divides the direction's total points by SumPoint taken from the first
            // trend, so every trend is assumed to carry the same total.
            SceneAnalysisSource[3].Fall = exitsFall ? ((double)lsTrend.Where(a => a.Direction == Direction.Fall).Sum(x => x.ContainPointCount) / lsTrend[0].SumPoint).DoubleToString() : "0";
            SceneAnalysisSource[3].Rise = exitsRise ? ((double)lsTrend.Where(a => a.Direction == Direction.Rise).Sum(x => x.ContainPointCount) / lsTrend[0].SumPoint).DoubleToString() : "0";

            SceneAnalysisSource[4].Fall = exitsFall ? ((double)lsTrend.Where(a => a.Direction == Direction.Fall).Sum(x => x.ContainPointCount) / lsTrend.Where(a => a.Direction == Direction.Fall).Count()).DoubleToString() : "0";
            SceneAnalysisSource[4].Rise = exitsRise ? ((double)lsTrend.Where(a => a.Direction == Direction.Rise).Sum(x => x.ContainPointCount) / lsTrend.Where(a => a.Direction == Direction.Rise).Count()).DoubleToString() : "0";

            SceneAnalysisSource[5].Fall = exitsFall ? lsTrend.Where(a => a.Direction == Direction.Fall).Max(a => a.ContainPointCount).ToString() : "0";
            SceneAnalysisSource[5].Rise = exitsRise ? lsTrend.Where(a => a.Direction == Direction.Rise).Max(a => a.ContainPointCount).ToString() : "0";

            // Rows 6 and 7 give the start and end dates of the longest trend in each direction. On
            // ties, First picks the earliest in list order.
            SceneAnalysisSource[6].Fall = exitsFall ? lsTrend.Where(a => a.Direction == Direction.Fall && a.ContainPointCount == lsTrend.Where(c => c.Direction == Direction.Fall).Max(c => c.ContainPointCount))?.First().Start.Time.ToShortDateString() : "0";
            SceneAnalysisSource[6].Rise = exitsRise ? lsTrend.Where(a => a.Direction == Direction.Rise && a.ContainPointCount == lsTrend.Where(c => c.Direction == Direction.Rise).Max(c => c.ContainPointCount))?.First().Start.Time.ToShortDateString() : "0";

            SceneAnalysisSource[7].Fall = exitsFall ? lsTrend.Where(a => a.Direction == Direction.Fall && a.ContainPointCount == lsTrend.Where(c => c.Direction == Direction.Fall).Max(c => c.ContainPointCount))?.First().End.Time.ToShortDateString() : "0";
            SceneAnalysisSource[7].Rise = exitsRise ? lsTrend.Where(a => a.Direction == Direction.Rise && a.ContainPointCount == lsTrend.Where(c => c.Direction == Direction.Rise).Max(c => c.ContainPointCount))?.First().End.Time.ToShortDateString() : "0";

            SceneAnalysisSource[8].Fall = exitsFall ? lsTrend.Where(a => a.Direction == Direction.Fall).Min(a => a.ContainPointCount).ToString() : "0";
            SceneAnalysisSource[8].Rise = exitsRise ? lsTrend.Where(a => a.Direction == Direction.Rise).Min(a => a.ContainPointCount).ToString() : "0";

            SceneAnalysisSource[9].Fall = exitsFall ? lsTrend.Where(a => a.Direction == Direction.Fall && a.ContainPointCount == lsTrend.Where(c => c.Direction == Direction.Fall).Min(c => c.ContainPointCount))?.First().Start.Time.ToShortDateString() : "0";
            SceneAnalysisSource[9].Rise = exitsRise ? lsTrend.Where(a => a.Direction == Direction.Rise && a.ContainPointCount == lsTrend.Where(c => c.Direction == Direction.Rise).Min(c => c.ContainPointCount))?.First().Start.Time.ToShortDateString() : "0";

            SceneAnalysisSource[10].Fall = exitsFall ? lsTrend.Where(a => a.Direction == Direction.Fall && a.ContainPointCount == lsTrend.Where(c => c.Direction == Direction.Fall).Min(c => c.ContainPointCount))?.First().End.Time.ToShortDateString() : "0";
            SceneAnalysisSource[10].Rise = exitsRise ? lsTrend.Where(a => a.Direction == Direction.Rise && a.ContainPointCount == lsTrend.Where(c => c.Direction == Direction.Rise).Min(c => c.ContainPointCount))?.First().End.Time.ToShortDateString() : "0";

            // Selects detail rows whose time falls after a trend's start and at or before its end.
            // The start point itself is excluded, matching the step-by-step loops that begin at
            // Start.Index + 1.
            var backtestDetailsfalllst = backtestDetails.Where(s => lsTrend.Where(f => f.Direction == Direction.Fall).Any(a => s.DateTime > a.Start.Time && s.DateTime <= a.End.Time));
            var backtestDetailsRiselst = backtestDetails.Where(s => lsTrend.Where(f => f.Direction == Direction.Rise).Any(a => s.DateTime > a.Start.Time && s.DateTime <= a.End.Time));

            // Row 13 is the mean benchmark period return over those selected rows.
            SceneAnalysisSource[13].Fall = exitsFall ? (backtestDetailsfalllst.Sum(c => c.BenchmarkPeriodReturn) / backtestDetailsfalllst.Count()).DoubleToString() : "0";
            SceneAnalysisSource[13].Rise = exitsRise ? (backtestDetailsRiselst.Sum(c => c.BenchmarkPeriodReturn) / backtestDetailsRiselst.Count()).DoubleToString() : "0";

            SceneAnalysisSource[14].Fall = exitsFall ? GetMaxProfit(backtestDetails, lsTrend.Where(c => c.Direction == Direction.Fall).ToList()).DoubleToString() : "0";
            SceneAnalysisSource[14].Rise = exitsRise ? GetMaxProfit(backtestDetails, lsTrend.Where(c => c.Direction == Direction.Rise).ToList()).DoubleToString() : "0";

            SceneAnalysisSource[15].Fall = exitsFall ? GetMinProfit(backtestDetails, lsTrend.Where(c => c.Direction == Direction.Fall).ToList()).DoubleToString() : "0";
            SceneAnalysisSource[15].Rise = exitsRise ? GetMinProfit(backtestDetails, lsTrend.Where(c => c.Direction == Direction.Rise).ToList()).DoubleToString() : "0";

            // The function returns the share of non-rising steps. Row 17 takes it directly and row
            // 16 takes its complement, so a share of 0.25 gives "0.75" and "0.25".
            var p = GetFallProportion(backtestDetails, lsTrend.Where(c => c.Direction == Direction.Rise).ToList());
            SceneAnalysisSource[16].Rise = exitsRise ? (1 - p).ToString() : "0";
            SceneAnalysisSource[17].Rise = exitsRise ? p.ToString() : "0";

            var fixedIncome = GetFallProportion(backtestDetails, lsTrend.Where(c => c.Direction == Direction.Fall).ToList());
            SceneAnalysisSource[16].Fall = exitsFall ? (1 - fixedIncome).ToString() : "0";
            SceneAnalysisSource[17].Fall = exitsFall ? fixedIncome.ToString() : "0";
        }

        /// <summary>
        /// Scans consecutive benchmark returns inside each trend, from Start.Index + 1 to
        /// End.Index. The Index values are used as positions in backtestDetails. It returns the
        /// smallest step, for example returns 0.01, 0.03 and 0.02 give steps 0.02 and -0.01, so the
        /// result is -0.01. If every trend is skipped, the starting value 100 is returned.
        /// </summary>
        private double GetMinProfit(List<BackTestDetails> backtestDetails, List<Trend> lsTrend)
        {
            if (lsTrend == null || lsTrend.Count <= 0 || backtestDetails == null || backtestDetails.Count <= 0)
                return 0;
            double result = 100;
            lsTrend.ForEach(c =>
            {
                if (c.ContainPointCount <= 0)
                    return;
                for (int i = c.Start.Index + 1; i <= c.End.Index; i++)
                {
                    double tempResult = backtestDetails[i].BenchmarkPeriodReturn - backtestDetails[i - 1].BenchmarkPeriodReturn;
                    if (tempResult <= result)
                        result = tempResult;
                }
            });
            return result;
        }

        /// <summary>
        /// Same scan as GetMinProfit, but it keeps the largest step: with returns 0.01, 0.03 and
        /// 0.02 the result is 0.02. If every trend is skipped, the starting value -100 is returned.
        /// </summary>
        private double GetMaxProfit(List<BackTestDetails> backtestDetails, List<Trend> lsTrend)
        {
            if (lsTrend == null || lsTrend.Count <= 0 || backtestDetails == null || backtestDetails.Count <= 0)
                return 0;
            double result = -100;
            lsTrend.ForEach(c =>
            {
                if (c.ContainPointCount <= 0)
                    return;
                for (int i = c.Start.Index + 1; i <= c.End.Index; i++)
                {
                    double tempResult = backtestDetails[i].BenchmarkPeriodReturn - backtestDetails[i - 1].BenchmarkPeriodReturn;
                    if (tempResult >= result)
                        result = tempResult;
                }
            });
            return result;
        }

        /// <summary>
        /// Counts steps inside each trend where the benchmark return did not rise; an equal value
        /// counts as a fall. Example: steps up, down, up, up give 1 of 4, so the result is 0.25
        /// after rounding to two places. If no step is counted, 0 divided by 0.0 yields NaN.
        /// </summary>
        private double GetFallProportion(List<BackTestDetails> backtestDetails, List<Trend> lsTrend)
        {
            if (lsTrend == null || lsTrend.Count <= 0 || backtestDetails == null || backtestDetails.Count <= 0)
                return 0;
            int fallCount = 0;
            int sumCount = 0;
            lsTrend.ForEach(c =>
            {
                if (c.ContainPointCount <= 0)
                    return;
                for (int i = c.Start.Index + 1; i <= c.End.Index; i++)
                {
                    sumCount++;
                    if (backtestDetails[i].BenchmarkPeriodReturn <= backtestDetails[i - 1].BenchmarkPeriodReturn)
                    {
                        fallCount++;
                    }
                }
            });
            return Math.Round(fallCount / (double)sumCount, 2);
        }

        /// <summary>
        /// Fetches a fresh evaluation and copies its fields onto the existing first item, so the
        /// bound collection keeps a single entry. A new entry is added only when the collection is
        /// empty.
        /// </summary>
        private void InitSceneEvaluateSource(BackTestResult result, int period, List<BackTestDetails> backtestDetails)
        {
            var evaluation = Context.CalculateService.GetSceneEvaluationModel(result, period, backtestDetails);
            var current = SceneEvaluateSource.FirstOrDefault();
            if (current != null)
            {
                current.ID = evaluation.ID;
                current.InfoRate = evaluation.InfoRate;
                current.MaxTesting = evaluation.MaxTesting;
                current.MaxTestPeriod = evaluation.MaxTestPeriod;
                current.ModeName = evaluation.ModeName;
                current.MonthRate = evaluation.MonthRate;
                current.OutRate = evaluation.OutRate;
                current.ProfitRate = evaluation.ProfitRate;
                current.InfoRate = evaluation.InfoRate;
                current.SharpRate = evaluation.SharpRate;
                current.SingleSustainedLosses = evaluation.SingleSustainedLosses;
                current.StockPool = evaluation.StockPool;
                current.AllRate = evaluation.AllRate;
                current.SustainedLosses = evaluation.SustainedLosses;
                current.WinRate = evaluation.WinRate;
                current.YearRate = evaluation.YearRate;
            }
            else
            {
                SceneEvaluateSource.Add(evaluation);
            }
        }

        #region 业务
        /// <summary>
        /// Builds up to five profit sources named Q1 to Q5. With no configured list all five are
        /// added with keys 0 to 4; otherwise only configured names are added, each keyed by its
        /// group position.
        /// </summary>
        private void InitProfitScource()
        {
            if (ProfitSources == null)
                ProfitSources = new ObservableCollection<KeyValueModel>();
            ProfitSources.Clear();
            if (Context.ConfigService.ApiImpConfig.ProfitSouce.Count <= 0)
            {
                KeyValueModel psm;
                for (int i = 0; i < 5; i++)
                {
                    psm = new KeyValueModel();
                    psm.Key = i;
                    psm.Value = $"Q{i + 1}收益率";
                    ProfitSources.Add(psm);
                }
            }
            else
            {
                KeyValueModel psm;
                for (int i = 0; i < 5; i++)
                {
                    var val = $"Q{i + 1}收益率";
                    if (Context.ConfigService.ApiImpConfig.ProfitSouce.Exists(p => p == val))
                    {
                        psm = new KeyValueModel();
                        // Each key is the group position, the index into BackTestInfo.
                        psm.Key = i;
                        psm.Value = val;
                        ProfitSources.Add(psm);
                    }
                }
            }
            ProfitPosition = ProfitSources.FirstOrDefault();
        }

        /// <summary>
        /// Central reload called by the model, group and period callbacks. It returns when no model
        /// is selected or BackTestInfo is too short for the position. As an async void method its
        /// callers do not wait, and each call applies its results when its own query completes.
        /// </summary>
        private async void ReLoad(int position, int period)
        {
            if (this.SelectedModelItem != null &&
                                this.SelectedModelItem.BackTestResult != null &&
                                this.SelectedModelItem.BackTestResult.BackTestInfo.Count > position)
            {
                var backtestInfo = this.SelectedModelItem.BackTestResult.BackTestInfo[position];
                var backtestDetails = (await Context.BackTestService.GetBackTestResult(backtestInfo.BackTestID, position + 1, period, this.SelectedModelItem.BackTestResult.BackTestParameter.StartDate, this.SelectedModelItem.BackTestResult.BackTestParameter.EndDate, 0));
                if (backtestDetails == null)
                    return;
                // The evaluation row, the statistics table and the chart are all fed from the same
                // details list fetched here.
                InitSceneEvaluateSource(this.SelectedModelItem.BackTestResult, period, backtestDetails);
                InitSceneSurveySource(this.SelectedModelItem.BackTestResult, backtestDetails);
                InitChart(backtestInfo, period, backtestDetails);
            }
        }

        /// <summary>
        /// Builds two series from the details: the benchmark return uses colour 5, and the strategy
        /// return uses the colour at the group key (0 to 4), so the two series differ in colour for
        /// every group.
        /// </summary>
        private void InitChart(BackTestInfo backtestInfo, int period, List<BackTestDetails> backtestDetails)
        {
            List<AlphaChartSeries> lsChart = new List<AlphaChartSeries>();
            if (backtestDetails == null)
                return;
            List<KeyValuePair<DateTime, double>> lsBacktestDetails = new List<KeyValuePair<DateTime, double>>();
            List<KeyValuePair<DateTime, double>> lsBenchmarkPeriodReturn = new List<KeyValuePair<DateTime, double>>();
            backtestDetails.ForEach(a =>
            {
                lsBenchmarkPeriodReturn.Add(new KeyValuePair<DateTime, double>(a.DateTime, a.BenchmarkPeriodReturn));
                lsBacktestDetails.Add(new KeyValuePair<DateTime, double>(a.DateTime, a.AlgorithmPeriodReturn));
            });

            // The benchmark title is the second label only when the benchmark code contains the
            // given code. A missing code at any level yields the first label.
            lsChart.Add(new AlphaChartSeries
            {
                Color = _colorTable[5],
                Title = (SelectedModelItem?.BackTestResult?.BackTestParameter?.BasicParams?.benchmark_code?.Contains("000016") == null || SelectedModelItem?.BackTestResult?.BackTestParameter?.BasicParams?.benchmark_code?.Contains("000016") == false) ? "沪深300" : "上证50",
                DataSource = lsBenchmarkPeriodReturn,
                Visible = true
            });
            lsChart.Add(new AlphaChartSeries
            {
                Color = _colorTable[this.ProfitPosition.Key],
                Title = "Q" + backtestInfo.GearNo + "收益率",
                DataSource = lsBacktestDetails,
                Visible = true
            });
            // The key passed to the chart combines the backtest id, the period and the profit
            // position.
            _alphaChart?.ShowChartSeries(backtestInfo.BackTestID + period + ProfitPosition, lsChart);
        }

        /// <summary>
        /// Requires a selected model and a start strictly before the end. The first failing rule
        /// sets the message.
        /// </summary>
        private bool Check(out string message)
        {
            message = string.Empty;
            if (SelectedModelItem == null)
            {
                message = "请选择模型名称";
                return false;
            }
            else if (StartTime >= EndTime)
            {
                message = "请选中日期";
                return false;
            }
            return true;
        }
        #endregion

        #region  业务处理
        /// <summary>
        /// 接收绩效展示数据
        /// </summary>
        /// <param name="message"></param>
        private void LinkData(object message)
        {
            // Ignores any message that is not a BackTestResult.
            var backTestResult = message as BackTestResult;
            if (backTestResult == null)
                return;
            try
            {
                if (ModelInfoCollection == null)
                    ModelInfoCollection = new ObservableCollection<BackTestModelInfo>();
                // Each received result becomes a new model entry. An entry is auto-selected only
                // when nothing is selected yet, and that selection starts a ReLoad.
                BackTestModelInfo bmInfo = new BackTestModelInfo() { ID = backTestResult.BackTestParameter.ModelID, BackTestResult = backTestResult, Name = backTestResult.BackTestParameter.ModelName };
                this.ModelInfoCollection.Add(bmInfo);
                if (SelectedModelItem == null) SelectedModelItem = this.ModelInfoCollection.Last();
            }
            catch (Exception ex) { this.Context.Log.LogException(ex); }
            finally
            {
                // The loading state is cleared whether or not the entry was added. Exceptions are
                // logged, not rethrown.
                IsRunning = false;
            }
        }

        /// <summary>
        /// Like the constructor's handler, it shows the message on the UI thread, and it also
        /// clears IsRunning there because that setter changes a visual element.
        /// </summary>
        private void Context_BackTestErrorEventHandler(object sender, string errorMessage)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => {
                    Context.MessageBox.Show(errorMessage);
                    IsRunning = false;
                }), null);
            }
            else
            {
                Context.MessageBox.Show(errorMessage);
                IsRunning = false;
            }
        }

        #endregion
    }
    #endregion
}
