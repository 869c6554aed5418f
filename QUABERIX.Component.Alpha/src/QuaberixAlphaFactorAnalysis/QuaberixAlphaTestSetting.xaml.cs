/*
 * Backs a WPF control where the user sets up a factor analysis test, in single-factor mode or,
 * when IsSingleFork is false, multi-factor mode with style factors. It fills dropdown sources from
 * the service's named config groups, the style factor list and the stock pool categories, and
 * keeps the user's choices as bindable properties. CheckParamer validates those choices and
 * GetTestParamer turns them into a FactorAnalysisTestModel for the service's Start call. Setting
 * Context triggers RegisterContext, which loads the data and subscribes to aggregator events; a
 * published test model is then pushed into the view through UpdateView, but only after the first
 * load has signalled _autoResetEvent. The _isRunning flag is set on start and cleared on cancel,
 * on completion or on a failed start, and it blocks a second start and reanalysis jumps meanwhile;
 * completion also saves a history record and publishes it on the aggregator.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.Common.EventAggregatorService.Event;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.Common.MessageBox;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.EventHandler;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service;
using QUABERIX.Core;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis
{
    /// <summary>
    /// QuaberixAlphaTestSetting 的交互逻辑
    /// </summary>
    public class QuaberixAlphaTestSetting : ComponentBase
    {
        /// <summary>
        /// Defaults to true, so the control starts in single-factor mode; when false, style factors
        /// are validated and sent, and a selected factor disables its own style entry.
        /// </summary>
        public static readonly DependencyProperty IsSingleForkProperty = DependencyProperty.Register("IsSingleFork", typeof(bool), typeof(QuaberixAlphaTestSetting), new PropertyMetadata(true));
        /// <summary>
        /// Changing Context runs OnContextChanged, so every non-null context assigned to this
        /// control loads data and subscribes to that context's events.
        /// </summary>
        public static readonly DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(FactorAnalysisContext), typeof(QuaberixAlphaTestSetting), new PropertyMetadata(default(FactorAnalysisContext), OnContextChanged));
        /// <summary>
        /// 是否单因子分析
        /// </summary>
        public bool IsSingleFork
        {
            get { return (bool)GetValue(IsSingleForkProperty); }
            set { SetValue(IsSingleForkProperty, value); }
        }
        /// <summary>
        /// 单因子分析上下文
        /// </summary>
        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        /// <summary>
        /// Ignores a null new value; otherwise it starts loading and subscribing through
        /// RegisterContext on the new context.
        /// </summary>
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as QuaberixAlphaTestSetting;
            if (e.NewValue == null)
                return;
            c.RegisterContext();
        }

        #region 命令
        /// <summary>保存因子分析配置命令</summary>
        public ICommand FavoriteCommand => new TORREBEX.WPF.Core.RelayCommand<object>(OnFavoriteCommand);
        /// <summary>选取因子命令</summary>
        public ICommand SelectForkCommand => new TORREBEX.WPF.Core.RelayCommand<object>(OnSelectForkCommand);
        /// <summary>选择股票池命令</summary>
        public ICommand SelectStockPoolCommand => new TORREBEX.WPF.Core.RelayCommand<object>(OnSelectStockPoolCommand);
        /// <summary>开始测试命令</summary>
        public ICommand StartCommand => new TORREBEX.WPF.Core.RelayCommand<object>(OnStartCommand);
        /// <summary>重置命令</summary>
        public ICommand ResetCommand => new TORREBEX.WPF.Core.RelayCommand<object>(OnResetCommand);
        /// <summary>复制命令</summary>
        public ICommand CopyCommand => new TORREBEX.WPF.Core.RelayCommand<object>(OnCopyCommand);
        /// <summary>替换分析命令</summary>
        public ICommand AnalysisCommand => new TORREBEX.WPF.Core.RelayCommand<object>(OnAnalysisCommand);
        /// <summary>报表导出命令</summary>
        public ICommand DownloadCommand => new TORREBEX.WPF.Core.RelayCommand<object>(OnDownloadCommand);

        #endregion
        #region 属性
        /// <summary>已选因子</summary>
        public ApiGeneData SelectedFactorData
        {
            get => GetValue(() => SelectedFactorData);
            set
            {
                // The value is stored before IsStyleFactor runs, so the comparison there reads the
                // newly selected factor, including null after a reset.
                SetValue(() => SelectedFactorData, value);
                //是否多因子
                if (!IsSingleFork)
                    IsStyleFactor();
            }
        }
        /// <summary>
        /// Re-enables every style entry, then, if a factor is selected, unchecks and disables the
        /// entries whose ID equals the factor's FactorId, so a factor cannot also stay checked as
        /// its own style factor. With a null factor all entries end up enabled and keep their
        /// checks.
        /// </summary>
        private async void IsStyleFactor()
        {
            // Enabling everything first brings back entries that were disabled for the previously
            // selected factor.
            StyleItemsSource?.ToList().ForEach(c=> { c.IsEnabled = true; });
            if (SelectedFactorData == null)
            {
                return;
            }
            // Example: selecting a factor with FactorId "X" disables style item "X"; switching to
            // factor "Y" re-enables "X" (still unchecked) and disables "Y".
            var style = StyleItemsSource?.Where(c=>c.ID == SelectedFactorData.FactorId);
            style?.ToList().ForEach(c=>{c.IsChecked = false; c.IsEnabled = false; });
        }
        /// <summary>风格因子下拉框数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<Entity.StyleFactorModel> StyleItemsSource
        {
            get => GetValue(() => StyleItemsSource);
            set => SetValue(() => StyleItemsSource, value);
        }
        /// <summary>是否过滤ST股</summary>
        bool _IsStFilter = true;
        /// <summary>是否过滤ST股</summary>
        public bool IsStFilter
        {
            get => _IsStFilter;
            set
            {
                _IsStFilter = value;
                // This property keeps its own field instead of the base GetValue/SetValue store,
                // so it raises change notification by name; the string must match the property
                // name for bindings to refresh.
                OnPropertyChanged("IsStFilter");
            }
        }
        /// <summary>
        /// Set by SelectedStockPoolType's setter: false for a pool whose CategoryType is "1", true
        /// for any other pool. When false, CheckParamer skips the industry check and GetTestParamer
        /// takes IndustryCategory from the pool's CategorySubType instead of SelectedIndustryType.
        /// </summary>
        public bool IsNotIndustry
        {
            get => GetValue(() => IsNotIndustry);
            set => SetValue(() => IsNotIndustry, value);
        }
        /// <summary>观察值分组排序数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem> ForkSortSources
        {
            get => GetValue(() => ForkSortSources);
            set => SetValue(() => ForkSortSources, value);
        }
        /// <summary>观察值分组排序选择值</summary>
        public AlphaConfigItem SelectedForkSortType
        {
            get => GetValue(() => SelectedForkSortType);
            set => SetValue(() => SelectedForkSortType, value);
        }
        /// <summary>股票池数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<StockPoolCategoryModel> StockPoolSources
        {
            get => GetValue(() => StockPoolSources);
            set => SetValue(() => StockPoolSources, value);
        }
        /// <summary>股票池选择值</summary>
        public StockPoolCategoryModel SelectedStockPoolType
        {
            get => GetValue(() => SelectedStockPoolType);
            set 
            {
                // Returns early on the same reference, so re-selecting the current pool neither
                // raises a change nor touches IsNotIndustry.
                if (SelectedStockPoolType == value)
                    return;
                // A null pool is stored as is and leaves IsNotIndustry at whatever value it had.
                if (value == null)
                {
                    SetValue(() => SelectedStockPoolType, value);
                    return;
                }
                // IsNotIndustry is updated before the pool itself is stored, so anything reacting
                // to the pool change already sees the matching flag.
                if (value.CategoryType == "1")
                {
                    IsNotIndustry = false;
                }
                else { IsNotIndustry = true; }
                SetValue(() => SelectedStockPoolType, value);
            }
        }
        /// <summary>新股过滤数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem> StockFilterSources
        {
            get => GetValue(() => StockFilterSources);
            set => SetValue(() => StockFilterSources, value);
        }
        /// <summary>新股过滤选择值</summary>
        public AlphaConfigItem SelectedStockFilterType
        {
            get => GetValue(() => SelectedStockFilterType);
            set => SetValue(() => SelectedStockFilterType, value);
        }
        /// <summary>行业分类标准部分数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem> IndustrySources
        {
            get => GetValue(() => IndustrySources);
            set => SetValue(() => IndustrySources, value);
        }
        /// <summary>行业分类标准部分选择值</summary>
        public AlphaConfigItem SelectedIndustryType
        {
            get => GetValue(() => SelectedIndustryType);
            set => SetValue(() => SelectedIndustryType, value);
        }
        /// <summary>业绩基准数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem> AchievementSources
        {
            get => GetValue(() => AchievementSources);
            set => SetValue(() => AchievementSources, value);
        }
        /// <summary>业绩基准选择值</summary>
        public AlphaConfigItem SelectedAchievementType
        {
            get => GetValue(() => SelectedAchievementType);
            set => SetValue(() => SelectedAchievementType, value);
        }
        /// <summary>持仓周期数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem> PositionSources
        {
            get => GetValue(() => PositionSources);
            set => SetValue(() => PositionSources, value);
        }
        /// <summary>持仓周期选择值</summary>
        public AlphaConfigItem SelectedPositionType
        {
            get => GetValue(() => SelectedPositionType);
            set => SetValue(() => SelectedPositionType, value);
        }
        /// <summary>股票组合权重数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem> GroupWeightSources
        {
            get => GetValue(() => GroupWeightSources);
            set => SetValue(() => GroupWeightSources, value);
        }
        /// <summary>股票组合权重选择值</summary>
        public AlphaConfigItem SelectedGroupWeightType
        {
            get => GetValue(() => SelectedGroupWeightType);
            set => SetValue(() => SelectedGroupWeightType, value);
        }
        /// <summary>空虚处理数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem> ValueSources
        {
            get => GetValue(() => ValueSources);
            set => SetValue(() => ValueSources, value);
        }
        /// <summary>空虚处理选择值</summary>
        public AlphaConfigItem SelectedValueType
        {
            get => GetValue(() => SelectedValueType);
            set => SetValue(() => SelectedValueType, value);
        }
        /// <summary>离群值处理部分数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem> OutlierSources
        {
            get => GetValue(() => OutlierSources);
            set => SetValue(() => OutlierSources, value);
        }
        /// <summary>离群值处理部分选择值</summary>
        public AlphaConfigItem SelectedOutlierType
        {
            get => GetValue(() => SelectedOutlierType);
            set => SetValue(() => SelectedOutlierType, value);
        }
        /// <summary>中性化处理部分数据源</summary>
        public System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem> NeutralizationSources
        {
            get => GetValue(() => NeutralizationSources);
            set => SetValue(() => NeutralizationSources, value);
        }
        /// <summary>中性化处理部分选择值</summary>
        public AlphaConfigItem SelectedNeutralizationType
        {
            get => GetValue(() => SelectedNeutralizationType);
            set => SetValue(() => SelectedNeutralizationType, value);
        }
        /// <summary>开始时间</summary>
        public DateTime StartTime
        {
            // CheckParamer requires StartTime to be strictly earlier than EndTime; equal values
            // are rejected.
            get => GetValue(() => StartTime);
            set => SetValue(() => StartTime, value);
        }
        /// <summary>结束时间</summary>
        public DateTime EndTime
        {
            get => GetValue(() => EndTime);
            set => SetValue(() => EndTime, value);
        }

        #endregion

        #region 执行方法

        /// <summary>重置数据Key</summary>
        private AutoResetEvent _autoResetEvent = new AutoResetEvent(false);
        /// <summary>是否初始化配置项</summary>
        private bool _isInit = false;
        /// <summary>是否正在运行</summary>
        private bool _isRunning = false;
        /// <summary>
        /// Points the default style key at this type so WPF looks up this control's template by its
        /// own type in the theme resources.
        /// </summary>
        static QuaberixAlphaTestSetting()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixAlphaTestSetting), new FrameworkPropertyMetadata(typeof(QuaberixAlphaTestSetting)));
        }

        /// <summary>Initializes a new instance of the <see cref="QuaberixAlphaTestSetting"/> class.</summary>
        public QuaberixAlphaTestSetting()
        {
            //默认前一天
            EndTime = DateTime.Now.Date.AddDays(-1);
            // The default window is one year ending yesterday, so a freshly created control
            // already passes the StartTime before EndTime check.
            StartTime = EndTime.AddYears(-1);

            // Creates an empty context on load only when none has been bound; that assignment runs
            // OnContextChanged and RegisterContext, while a context set before loading is kept as
            // is.
            this.Loaded += (s, e) =>
            {
                if (Context == null)
                    Context = new FactorAnalysisContext();
            };
        }

        /// <summary>注册上下文</summary>
        private void RegisterContext()
        {
            // InitializeData is async void, so it returns at its first await and the subscriptions
            // below are attached while the load is still waiting on service calls, not after it
            // finishes.
            InitializeData();

            // Each published test model is handled on a thread-pool task, so the wait below does
            // not block the UI thread.
            Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisTestModel>>().Subscribe(c =>
            {
                Task.Run(() =>
                {
                    // Before the first load completes, the task blocks until InitializeData sets
                    // the event in its finally block.
                    if (!_isInit)
                    {
                        _autoResetEvent.WaitOne();
                        // An AutoResetEvent resets itself when it releases one waiter, so setting
                        // it again hands the signal on to the next waiting task instead of leaving
                        // that task blocked.
                        _autoResetEvent.Set();
                    }
                    // Once set, later models skip the wait until InitializeData clears the flag
                    // again.
                    _isInit = true;
                    // UpdateView changes bound properties, so it is marshalled back to the UI
                    // thread.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdateView(c);
                    }));
                });
            });
            //刷新时数据刷新
            Context.EventAggregatorService.GetEvent<SequentialProviderEvent<FactorAnalysisOperationType>>().Subscribe(c =>
            {
                // Only Refresh reloads the sources and default selections; other operation types
                // are ignored here.
                if (c == FactorAnalysisOperationType.Refresh)
                {
                    InitializeData();
                }
            });

            // A cancelled run only clears the running flag, so Start can be used again; nothing is
            // saved.
            Context.FactorAnalysisService.FactorAnalysisCancleEventHandler += (s, e) =>
            {
                _isRunning = false;
            };

            // The flag is cleared at once, before the history save finishes, so a new start is
            // allowed while the save is still pending.
            Context.FactorAnalysisService.FactorAnalysisCompleteEventHandler += (s, e) => 
            {
                _isRunning = false;
                Dispatcher.BeginInvoke(new Action(async () =>
                {
                    //保存历史记录
                    var add = await Context.FactorAnalysisService.AddHistoryTest(e);
                    // If saving history fails, the error is shown and nothing is published, so the
                    // add notification goes out only for records the service accepted.
                    if (NeedShowErrorInfo(add))
                        return;
                    // Publishes the completed test as an AddFactorAnalysisTestModel message on the
                    // same aggregator this control listens to.
                    Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisMessageObject>>().Publish(new FactorAnalysisMessageObject { OperationType = FactorAnalysisOperationType.AddFactorAnalysisTestModel, Message = e });
                }));
            };
        }

        /// <summary>更新视图数据</summary>
        /// <param name="model">Test model.</param>
        private async void UpdateView(FactorAnalysisTestModel model)
        {
            // A null model restores the defaults instead of loading any values.
            if (model == null)
            {
                OnReset();
                return;
            }
            IsStFilter = model.IsStFilter;

            // Each lookup matches the model's stored key against an item's Key; a key missing from
            // the current source leaves that selection null, which CheckParamer later rejects.
            SelectedForkSortType = ForkSortSources?.FirstOrDefault(c => model.FactorSort == c.Key);
            // GetTestParamer stores StockPoolID as ID, a dot and the sub type, so only the part
            // before the first dot is compared with pool IDs. Example: "12.A" selects the pool
            // whose ID is "12"; the setter then updates IsNotIndustry for it.
            SelectedStockPoolType = StockPoolSources?.FirstOrDefault(c => c.ID == model.StockPoolID?.Split('.')?.FirstOrDefault());     
            SelectedStockFilterType = StockFilterSources?.FirstOrDefault(c => c.Key == model.NewStockFilter);
            SelectedIndustryType = IndustrySources?.FirstOrDefault(c => c.Key == model.IndustryCategory);
            SelectedAchievementType = AchievementSources?.FirstOrDefault(c => c.Key == model.Benchmark);
            SelectedPositionType = PositionSources?.FirstOrDefault(c => c.Key == model.HoldPositions);
            SelectedGroupWeightType = GroupWeightSources?.FirstOrDefault(c => c.Key == model.StockWeightType);
            SelectedValueType = ValueSources?.FirstOrDefault(c => c.Key == model.EmptyHandle);
            SelectedOutlierType = OutlierSources?.FirstOrDefault(c => c.Key == model.OutliersHandle);
            SelectedNeutralizationType = NeutralizationSources?.FirstOrDefault(c => c.Key == model.NeutralHandle);
            // The model holds only the factor's identifiers, so the full factor list is fetched
            // and the entry matching FactorId, CompanyID and DataBelong together is chosen; on a
            // service error the message is shown and the factor is cleared.
            var result = await Context.FactorAnalysisService.QueryFactorList();
            if (!NeedShowErrorInfo(result))
            {
                SelectedFactorData = result.Data?.FactorList?.FirstOrDefault(c => c.FactorId == model.FactorID && c.CompanyID == model.CompanyID && c.DataBelong == model.DataBelong);
            }
            else SelectedFactorData = null;
            StartTime = model.StartTime;
            //多因子
            if (!IsSingleFork)
            {
                //风格因子
                if (model.StyleFactors != null && model.StyleFactors.Count > 0)
                {
                    // Style checks are overwritten only when the model carries at least one style
                    // factor; a null or empty list leaves the current checks as they are. Each
                    // entry's check then mirrors whether its ID is in the model's list.
                    var styles = StyleItemsSource;
                    if(styles != null)
                    {
                        foreach(var style in styles)
                        {
                            if (model.StyleFactors.Contains(style.ID))
                                style.IsChecked = true;
                            else style.IsChecked = false;
                        }
                    }
                }
            }
            EndTime = model.EndTime;
        }

        /// <summary>重分析跳转</summary>
        /// <param name="model">重分析数据</param>
        public async void AnalysisJump(FactorAnalysisTestModel model)
        {
            // Does nothing while a test is running. Unlike UpdateView, it starts from OnReset
            // defaults and overrides only the fields the model fills.
            if (_isRunning)
                return;
            // Resetting first means fields left empty in the model keep default values rather than
            // whatever was selected before.
            OnReset();
            IsStFilter = model.IsStFilter;

            if (!string.IsNullOrEmpty(model.FactorSort))
                SelectedForkSortType = ForkSortSources?.FirstOrDefault(c => model.FactorSort == c.Key);
            if (!string.IsNullOrEmpty(model.StockPoolID))
            {
                // A filled StockPoolID does not select that pool here: the same default as OnReset
                // is applied, the first pool with a parent category and Category "000300", else
                // the first pool with any parent category.
                SelectedStockPoolType = StockPoolSources?.FirstOrDefault(c => !string.IsNullOrEmpty(c.ParentCategory) && c.Category == "000300");
                if (SelectedStockPoolType == null)
                    SelectedStockPoolType = StockPoolSources?.FirstOrDefault(c => !string.IsNullOrEmpty(c.ParentCategory));
            }
            if (!string.IsNullOrEmpty(model.NewStockFilter))
                SelectedStockFilterType = StockFilterSources?.FirstOrDefault(c => c.Key == model.NewStockFilter);
            if (!string.IsNullOrEmpty(model.IndustryCategory))
                SelectedIndustryType = IndustrySources?.FirstOrDefault(c => c.Key == model.IndustryCategory);
            if (!string.IsNullOrEmpty(model.Benchmark))
                SelectedAchievementType = AchievementSources?.FirstOrDefault(c => c.Key == model.Benchmark);
            if (!string.IsNullOrEmpty(model.HoldPositions))
                SelectedPositionType = PositionSources?.FirstOrDefault(c => c.Key == model.HoldPositions);
            if (!string.IsNullOrEmpty(model.StockWeightType))
                SelectedGroupWeightType = GroupWeightSources?.FirstOrDefault(c => c.Key == model.StockWeightType);
            if (!string.IsNullOrEmpty(model.EmptyHandle))
                SelectedValueType = ValueSources?.FirstOrDefault(c => c.Key == model.EmptyHandle);
            if (!string.IsNullOrEmpty(model.OutliersHandle))
                SelectedOutlierType = OutlierSources?.FirstOrDefault(c => c.Key == model.OutliersHandle);
            if (!string.IsNullOrEmpty(model.NeutralHandle))
                SelectedNeutralizationType = NeutralizationSources?.FirstOrDefault(c => c.Key == model.NeutralHandle);

            var result = await Context.FactorAnalysisService.QueryFactorList();
            if (!NeedShowErrorInfo(result))
            {
                // Matches on FactorId or on FactorName, so the first factor with either the same
                // ID or the same name is chosen.
                SelectedFactorData = result.Data?.FactorList?.FirstOrDefault(c => c.FactorId == model.FactorID || c.FactorName == model.FactorName);
            }
            else SelectedFactorData = null;
            StartTime = model.StartTime;
            //多因子
            if (!IsSingleFork)
            {
                //风格因子
                if (model.StyleFactors != null && model.StyleFactors.Count > 0)
                {
                    // A null StyleItemsSource is treated as empty, so no entry is touched.
                    foreach (var style in StyleItemsSource ?? Enumerable.Empty<StyleFactorModel>())
                    {
                        if (model.StyleFactors.Contains(style.ID))
                            style.IsChecked = true;
                        else style.IsChecked = false;
                    }
                }
            }
            EndTime = model.EndTime;
        }

        /// <summary>检查参数</summary>
        /// <returns><c>true</c>, 没有错, <c>false</c>有错.</returns>
        private bool CheckParamer()
        {
            // Checks the fields in a fixed order, shows a message only for the first failure and
            // returns false; OnStartCommand stops when it gets false.
            if (SelectedFactorData == null)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择因子！");
                return false;
            }
            else if (SelectedForkSortType == null)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择因子方向！");
                return false;
            }
            else if (StartTime >= EndTime)
            {
                // Equal start and end fail as well; the start must be strictly earlier.
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择正确的测试时间段！");
                return false;
            }
            else if (SelectedStockPoolType == null)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择股票池！");
                return false;
            }
            else if (SelectedStockFilterType == null)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择新股过滤！");
                return false;
            }
            else if (IsNotIndustry && SelectedIndustryType == null)
            {
                // The industry standard is required only when IsNotIndustry is true, because
                // otherwise GetTestParamer fills it from the stock pool.
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择分类标准！");
                return false;
            }
            else if (SelectedAchievementType == null)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择业绩基准！");
                return false;
            }
            else if (SelectedPositionType == null)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择持仓周期！");
                return false;
            }
            else if (SelectedGroupWeightType == null)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择股票权重！");
                return false;
            }
            else if (SelectedValueType == null)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择空虚处理！");
                return false;
            }
            else if (SelectedOutlierType == null)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择离群处理！");
                return false;
            }
            else if (SelectedNeutralizationType == null)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择中性化处理！");
                return false;
            }
            else if (!IsSingleFork && !(StyleItemsSource?.Any(a=>a.IsChecked) ?? false))
            {
                // In multi-factor mode at least one style entry must be checked; a null style
                // source counts as none checked.
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "请选择风格因子！");
                return false;
            }
            return true;
        }

        /// <summary>获取测试参数</summary>
        /// <returns>The test paramer.</returns>
        private FactorAnalysisTestModel GetTestParamer()
        {
            // Copies the current selections into a new model, taking the Key of each config item,
            // so the service receives keys rather than display items.
            FactorAnalysisTestModel item = new FactorAnalysisTestModel();
            item.FactorID = SelectedFactorData?.FactorId;
            item.DataBelong = SelectedFactorData?.DataBelong;
            item.FactorName = SelectedFactorData?.FactorChiName;
            item.CompanyID = SelectedFactorData?.CompanyID;
            item.StartTime = StartTime;
            item.EndTime = EndTime;
            // Joins the pool ID and CategorySubType with a dot; UpdateView splits on that dot to
            // find the pool again. Example: ID "12" and sub type "A" give "12.A".
            item.StockPoolID = SelectedStockPoolType?.ID + "." + SelectedStockPoolType.CategorySubType;
            item.FactorSort = SelectedForkSortType?.Key;
            item.NewStockFilter = SelectedStockFilterType?.Key;
            item.IsStFilter = IsStFilter;
            if (!IsNotIndustry)
            {
                // For a pool with CategoryType "1" the industry category comes from the pool's sub
                // type, and the industry dropdown is not read.
                item.IndustryCategory = SelectedStockPoolType?.CategorySubType;
            }
            else
            {
                item.IndustryCategory = SelectedIndustryType?.Key;
            }
            item.Benchmark = SelectedAchievementType?.Key;
            item.HoldPositions = SelectedPositionType?.Key;
            item.StockWeightType = SelectedGroupWeightType?.Key;
            item.EmptyHandle = SelectedValueType?.Key;
            item.OutliersHandle = SelectedOutlierType?.Key;
            if (IsSingleFork)//单因子分析时无需风格因子
            {
                
                // Single-factor mode sends the chosen neutralization key and AnalysisType "0", and
                // leaves StyleFactors unset.
                item.NeutralHandle = SelectedNeutralizationType?.Key;
                item.AnalysisType = "0";
            }
            else
            {
                // Multi-factor mode sends the IDs of the checked style entries, AnalysisType "1"
                // and a fixed NeutralHandle of "2", so the neutralization dropdown's choice is not
                // sent in this mode.
                item.StyleFactors = StyleItemsSource.Where(a => a.IsChecked).Select(s => s.ID).ToList();
                item.AnalysisType = "1";
                item.NeutralHandle = "2";
            }
            return item;
        }
        /// <summary>初始化数据</summary>
        private async void InitializeData()
        {
            try
            {
                // Clears the signal and the init flag before loading, so models published during
                // the load wait until it has finished.
                _autoResetEvent.Reset();
                _isInit = false;
                // Starts from false; choosing the default pool below sets it again through
                // SelectedStockPoolType's setter.
                IsNotIndustry = false;
                // GetConfig refills the dropdown sources and ends with OnReset, so the config
                // defaults are applied before the style factors and pools are fetched.
                await GetConfig();
                var result = await Context.FactorAnalysisService.GetStyleFactorList();
                if (!NeedShowErrorInfo(result))
                {
                    // On a service error the previous style list is kept and the error is shown.
                    StyleItemsSource = new System.Collections.ObjectModel.ObservableCollection<StyleFactorModel>(result.Data);
                }
                var stockList = await Context.FactorAnalysisService.GetStockPoolCategoryList();
                if (!NeedShowErrorInfo(stockList))
                {
                    StockPoolSources = new System.Collections.ObjectModel.ObservableCollection<StockPoolCategoryModel>(stockList.Data);
                    // Picks the first pool with a non-empty ParentCategory and Category "000300",
                    // else the first with any ParentCategory; if none qualifies the selection
                    // stays null. On a first load OnReset ran before any pools existed, so this is
                    // where the pool default is set.
                    SelectedStockPoolType = StockPoolSources?.FirstOrDefault(c => !string.IsNullOrEmpty(c.ParentCategory) && c.Category == "000300");
                    if(SelectedStockPoolType == null)
                        SelectedStockPoolType = StockPoolSources?.FirstOrDefault(c => !string.IsNullOrEmpty(c.ParentCategory));
                }
            }
            finally
            {
                // Runs whether the load completes or throws, so tasks waiting in the provider
                // subscription are released either way.
                _autoResetEvent.Set();
                _isInit = true;
            }
        }

        /// <summary>接口返回错误消息提示</summary>
        /// <returns><c>true</c>, if info  was needed, <c>false</c> otherwise.</returns>
        /// <param name="result">Result.</param>
        private bool NeedShowErrorInfo<T>(Result<T> result)
        {
            // Shows ErrorInfo in an error box and returns true when the result has an error;
            // callers use true to skip the result's data. The result itself must not be null.
            if (result.HasError)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", result.ErrorInfo);
                return true;
            }
            return false;
        }

        #endregion
        #region 命令方法
        /// <summary>偏好设置，收藏因子分析配置
        /// </summary>
        /// <param name="obj"></param>
        private void OnFavoriteCommand(object obj)
        {
            // Publishes the favourites request with no message body; the current settings are not
            // attached here.
            Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisMessageObject>>().Publish(new FactorAnalysisMessageObject { OperationType = FactorAnalysisOperationType.FavoritesFactorAnalysisTestModel });
        }
        /// <summary>选择因子
        /// </summary>
        /// <param name="obj"></param>
        private void OnSelectForkCommand(object obj)
        {
            var selectForkUC = new SelectForkUC(Context);
            var dresult = WindowHelper.ShowDialog(Context.Window, selectForkUC, "选取因子", "", Visibility.Collapsed);
            // The dialog's factor is applied only when it returns true; cancelling keeps the
            // current one. Assigning it runs the style disabling in multi-factor mode.
            if (dresult == true)
            {
                SelectedFactorData = selectForkUC.SelectApiGeneData;
            }
        }
        /// <summary>选择股票池
        /// </summary>
        /// <param name="obj"></param>
        private void OnSelectStockPoolCommand(object obj)
        {
            var selectStockPool = new FactorAnalysisSelectPool(Context);
            var dresult = WindowHelper.ShowDialog(Context.Window, selectStockPool, "选择股票池", "", Visibility.Collapsed);
            if (dresult == true)
            {
                // Going through the SelectedStockPoolType setter updates IsNotIndustry for the
                // chosen pool.
                SelectedStockPoolType = selectStockPool.SelectStockPoolData;
            }
        }
        /// <summary>因子分析开始测试
        /// </summary>
        /// <param name="obj"></param>
        private async void OnStartCommand(object obj)
        {
            // Returns at once while a test runs, so repeated clicks do not start another one.
            if (_isRunning)
                return;
            //检查参数是否存在错误
            if (!CheckParamer())
                return;

            FactorAnalysisTestModel paramer = GetTestParamer();
            // The flag is set before awaiting Start so a click during the call is ignored; it is
            // cleared here only when Start reports an error, otherwise the cancel or complete
            // handlers attached in RegisterContext clear it.
            _isRunning = true;
            var result = await Context.FactorAnalysisService.Start(paramer);
            if(NeedShowErrorInfo(result))
            {
                _isRunning = false;
                return;
            }
        }
        /// <summary>重置 数据还原为默认配置
        /// </summary>
        /// <param name="obj"></param>
        private void OnResetCommand(object obj)
        {
            var result = Context.MessageBox.Show(AlphaMessageType.Warn, "请确认重置", "重置后会恢复默认配置", AlphaStatic.MainWindow, MessageBoxButton.OKCancel);
            // Resets only when the user confirms with OK.
            if (result == true)
            {
                OnReset();
            }
        }
        /// <summary>复制
        /// </summary>
        /// <param name="obj"></param>
        private void OnCopyCommand(object obj)
        {
            var result = Context.MessageBox.Show(AlphaMessageType.Warn, "提示", "请确认是否需要复制参数", AlphaStatic.MainWindow, MessageBoxButton.OKCancel);
            if (result == true)
            {
            }
        }
        /// <summary>
        /// Each config dropdown gets its first item whose IsDefault attribute is "true", or null if
        /// there is none. The pool gets the same default as InitializeData, the factor is cleared,
        /// the window becomes the year ending yesterday, every style entry is unchecked and ST
        /// filtering is turned back on.
        /// </summary>
        private void OnReset()
        {
            SelectedForkSortType = ForkSortSources?.FirstOrDefault(c => c.GetAttribute("IsDefault") == "true");
            SelectedStockPoolType = StockPoolSources?.FirstOrDefault(c => !string.IsNullOrEmpty(c.ParentCategory) && c.Category == "000300");
            if (SelectedStockPoolType == null)
                SelectedStockPoolType = StockPoolSources?.FirstOrDefault(c => !string.IsNullOrEmpty(c.ParentCategory));
            SelectedStockFilterType = StockFilterSources?.FirstOrDefault(c => c.GetAttribute("IsDefault") == "true");
            SelectedIndustryType = IndustrySources?.FirstOrDefault(c => c.GetAttribute("IsDefault") == "true");
            SelectedAchievementType = AchievementSources?.FirstOrDefault(c => c.GetAttribute("IsDefault") == "true");
            SelectedPositionType = PositionSources?.FirstOrDefault(c => c.GetAttribute("IsDefault") == "true");
            SelectedGroupWeightType = GroupWeightSources?.FirstOrDefault(c => c.GetAttribute("IsDefault") == "true");
            SelectedValueType = ValueSources?.FirstOrDefault(c => c.GetAttribute("IsDefault") == "true");
            SelectedOutlierType = OutlierSources?.FirstOrDefault(c => c.GetAttribute("IsDefault") == "true");
            SelectedNeutralizationType = NeutralizationSources?.FirstOrDefault(c => c.GetAttribute("IsDefault") == "true");
            // Clearing the factor also re-enables every style entry in multi-factor mode through
            // IsStyleFactor.
            SelectedFactorData = null;
            EndTime = DateTime.Now.Date.AddDays(-1);
            StartTime = EndTime.AddYears(-1);
            //风格因子
            if (StyleItemsSource != null)
            {
                foreach (var style in StyleItemsSource)
                {
                    style.IsChecked = false;
                }
            }
            IsStFilter = true;
        }
        #endregion
        #region 初始化配置项
        /// <summary>初始化配置项
        /// </summary>
        private async System.Threading.Tasks.Task GetConfig()
        {
            // Every group follows one pattern: create the collection once, fetch the named config
            // group, clear it and refill it. Clearing happens before the error check, so a failed
            // fetch leaves that dropdown empty instead of keeping old items.
            if (PositionSources == null)
                PositionSources = new System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem>();
            Result<AlphaConfigItem> position = await Context.FactorAnalysisService.GetConfig("持仓周期");
            PositionSources.Clear();
            if (!position.HasError)
            {
                // When HasError is false, Data and its Items list are expected to be present.
                position.Data.Items.ForEach(c =>
                {
                    PositionSources.Add(c);
                });
            }
            if (ForkSortSources == null)
                ForkSortSources = new System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem>();
            Result<AlphaConfigItem> factorSort = await Context.FactorAnalysisService.GetConfig("因子方向");

            ForkSortSources.Clear();
            if (!factorSort.HasError)
            {
                factorSort.Data.Items.ForEach(c =>
                {
                    ForkSortSources.Add(c);
                });
            }
            if (StockFilterSources == null)
                StockFilterSources = new System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem>();
            Result<AlphaConfigItem> filters = await Context.FactorAnalysisService.GetConfig("新股过滤");
            StockFilterSources.Clear();
            if (!filters.HasError)
            {
                filters.Data.Items.ForEach(c =>
                {
                    StockFilterSources.Add(c);
                });
            }

            if (IndustrySources == null)
                IndustrySources = new System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem>();
            Result<AlphaConfigItem> industrys = await Context.FactorAnalysisService.GetConfig("行业分类标准");
            IndustrySources.Clear();
            if (!industrys.HasError)
            {
                industrys.Data.Items.ForEach(c =>
                {
                    IndustrySources.Add(c);
                });
            }
            if (AchievementSources == null)
                AchievementSources = new System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem>();
            Result<AlphaConfigItem> achievement = await Context.FactorAnalysisService.GetConfig("业绩基准");
            AchievementSources.Clear();
            if (!achievement.HasError)
            {
                achievement.Data.Items.ForEach(c =>
                {
                    AchievementSources.Add(c);
                });
            }
            if (GroupWeightSources == null)
                GroupWeightSources = new System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem>();
            Result<AlphaConfigItem> groupWeight = await Context.FactorAnalysisService.GetConfig("股票组合权重");
            GroupWeightSources.Clear();
            if (!groupWeight.HasError)
            {
                groupWeight.Data.Items.ForEach(c =>
                {
                    GroupWeightSources.Add(c);
                });
            }
            if (ValueSources == null)
                ValueSources = new System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem>();
            Result<AlphaConfigItem> values = await Context.FactorAnalysisService.GetConfig("空虚处理");
            ValueSources.Clear();
            if (!values.HasError)
            {
                values.Data.Items.ForEach(c =>
                {
                    ValueSources.Add(c);
                });
            }
            if (OutlierSources == null)
                OutlierSources = new System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem>();
            Result<AlphaConfigItem> outlier = await Context.FactorAnalysisService.GetConfig("离群值处理");
            OutlierSources.Clear();
            if (!outlier.HasError)
            {
                outlier.Data.Items.ForEach(c =>
                {
                    OutlierSources.Add(c);
                });
            }
            if (NeutralizationSources == null)
                NeutralizationSources = new System.Collections.ObjectModel.ObservableCollection<AlphaConfigItem>();
            Result<AlphaConfigItem> neutralization = await Context.FactorAnalysisService.GetConfig("中性化处理");
            NeutralizationSources.Clear();
            if (!neutralization.HasError)
            {
                neutralization.Data.Items.ForEach(c =>
                {
                    NeutralizationSources.Add(c);
                });
            }
            // Runs after every group has been refilled, so each dropdown's default is picked from
            // the fresh items.
            OnReset();
        }
        #endregion
        private void OnAnalysisCommand(object obj)
        {
        }

        private void OnDownloadCommand(object obj)
        {
            // Exports this control through XpsHelper.PrintPdf. The control is taken out of its
            // parent Grid for the export and re-added in the finally block, so it comes back even
            // if the export throws. Add appends it to the end of Children, which can change its
            // position among its siblings. If the parent is not a Grid, the export runs with the
            // control still attached.
            System.Collections.Generic.List<UIElement> ueview = new System.Collections.Generic.List<UIElement>();
            ueview.Add(this);
            var p = this.Parent as System.Windows.Controls.Grid;
            p?.Children.Remove(this);
            try
            {
                XpsHelper.PrintPdf(ueview, null);
            }
            finally
            {
                p?.Children.Add(this);
            }
        }
    }
}
