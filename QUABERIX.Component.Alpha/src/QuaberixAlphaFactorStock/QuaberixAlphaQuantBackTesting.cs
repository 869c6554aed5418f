/*
 * Hosts the factor-stock backtest screen: it loads strategy models and stock pools into bound
 * collections, lets the user pick a model, pool, period and weighting, and starts a backtest
 * through Context.BackTestService. BackTestCommand first runs the local Check, then the remote
 * ValidateBackTestInfo, then builds a BackTestParameter before calling Start. Results arrive
 * through Context events; LinkData draws one return curve per gear, appends a summary row and
 * republishes the result on the event aggregator. Selecting a row or a holding position reloads
 * the stock composition grid, which ExportCommand writes to CSV. The IsRunning flag is shared
 * across these paths: it blocks re-entry of the backtest and reset commands and drives the loading
 * overlay.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;

using QUABERIX.Core;

using QUABERIX.Component.Alpha;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.Common.EventAggregatorService.Event;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler;
using MessageBox = QUABERIX.Component.Alpha.Common.MessageBox;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock
{
    /// <summary>
    /// Templated control whose default style is keyed to its own type in the static constructor.
    /// Its template parts are looked up by name in Initialize, so each part reference stays null
    /// when the template lacks that part.
    /// </summary>
    public class QuaberixAlphaQuantBackTesting : ComponentBase
    {
        /// <summary>
        /// Holds the shared services and events used throughout the control. The constructor
        /// attaches its event handlers to the instance present at construction, so an instance
        /// assigned later receives none of them.
        /// </summary>
        public AlphaContext Context { get; set; } = new AlphaContext();

        #region  字段
        /// <summary>
        /// String form of _currentPosition; SeletionChanged sets it to "0" when a result row is
        /// chosen.
        /// </summary>
        public static readonly DependencyProperty PositionIndexProperty = DependencyProperty.Register("PositionIndex", typeof(string), typeof(QuaberixAlphaQuantBackTesting), new PropertyMetadata("0"));
        /// <summary>
        /// Written only by the IsRunning setter: false while a backtest or chart load is in
        /// progress, true otherwise.
        /// </summary>
        public static readonly DependencyProperty HasRuningFocusableProperty = DependencyProperty.Register("HasRuningFocusable", typeof(bool), typeof(QuaberixAlphaQuantBackTesting), new PropertyMetadata(true));

        /// <summary>
        /// Derived in SelectedModelItemChanged from the model's factors, reset to 0 by
        /// ResetCommand, sent as model_calc_type, and tested in ValidateBackTestInfo's pool-size
        /// rule.
        /// </summary>
        public static readonly DependencyProperty ModelTypeProperty = DependencyProperty.Register("ModelType", typeof(int), typeof(QuaberixAlphaQuantBackTesting), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The change callback re-queries the newly selected model so that ModelType and the weight
        /// options follow the selection.
        /// </summary>
        public static readonly DependencyProperty SelectedModelItemProperty = DependencyProperty.Register("SelectedModelItem", typeof(ApiStrategyModel), typeof(QuaberixAlphaQuantBackTesting), new FrameworkPropertyMetadata(null,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedModelItemChanged));

        /// <summary>
        /// Set to false while the custom-weight entry with key 2 has been injected into
        /// StockWeightSources; the else branch of SelectedModelItemChanged uses this flag to know
        /// the entry must be removed.
        /// </summary>
        public static readonly DependencyProperty IsEnableWeightProperty = DependencyProperty.Register("IsEnableWeight", typeof(bool), typeof(QuaberixAlphaQuantBackTesting), new PropertyMetadata(true));

        /// <summary>
        /// ResetCommand sets this back to 0.
        /// </summary>
        public static readonly DependencyProperty ProfitPositionProperty = DependencyProperty.Register("ProfitPosition", typeof(int), typeof(QuaberixAlphaQuantBackTesting), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedStockPoolItemProperty = DependencyProperty.Register("SelectedStockPoolItem", typeof(AlphaStockPoolModel), typeof(QuaberixAlphaQuantBackTesting), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        /// <summary>
        /// The default is computed once, when the property is registered, so every instance starts
        /// one year before that moment; ResetCommand recomputes it from the current time.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(DateTime), typeof(QuaberixAlphaQuantBackTesting), new FrameworkPropertyMetadata(DateTime.Now.AddYears(-1), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(DateTime), typeof(QuaberixAlphaQuantBackTesting), new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        /// <summary>
        /// Changing the period immediately redraws the chart for SelectedBackTestStockModel through
        /// OnProfitPeriod.
        /// </summary>
        public static readonly DependencyProperty ProfitPeriodProperty = DependencyProperty.Register("ProfitPeriod",
            typeof(int), typeof(QuaberixAlphaQuantBackTesting),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnProfitPeriod));

        public static readonly DependencyProperty DataGridSelectedItemProperty = DependencyProperty.Register("DataGridSelectedItem", typeof(BackTestStockModel), typeof(QuaberixAlphaQuantBackTesting), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// A reference-type default in property metadata is one object shared by every instance
        /// that has not set its own value. Its BackTestResult is unset, so InitChart returns at
        /// once for it.
        /// </summary>
        public static readonly DependencyProperty SelectedBackTestStockModelProperty = DependencyProperty.Register("SelectedBackTestStockModel", typeof(BackTestStockModel), typeof(QuaberixAlphaQuantBackTesting), new FrameworkPropertyMetadata(new BackTestStockModel(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Collapsed by default, so the system-settings button is hidden unless a binding or caller
        /// changes this.
        /// </summary>
        public static readonly DependencyProperty SystemSettingBtnVisibilitylProperty = DependencyProperty.Register("SystemSettingBtnVisibility", typeof(Visibility), typeof(QuaberixAlphaQuantBackTesting), new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        #endregion

        #region 变量

        private int _primaryKey = 0;
        /// <summary>
        /// Set by the first Loaded event so that later Loaded events do not subscribe to the
        /// aggregator or reload data a second time.
        /// </summary>
        private bool _isLoad = false;

        private bool _initChartScuess = false;

        /// <summary>
        /// Located in Initialize; InitModelGrid uses it to move the visible selection onto each new
        /// result row.
        /// </summary>
        private DataGrid _modelDataGrid = null;
        private AlphaLoadingWait _loading = null;
        private QuaberixAlphaChart _alphaChart = null;
        /// <summary>
        /// Indexed by gear position in InitChart, so the Nth curve always gets the Nth color.
        /// </summary>
        private ColorTableHelper _colorTable = new ColorTableHelper();
        private bool _isRunning = false;
        /// <summary>
        /// -1 until a result row is selected. SeletionChanged resets it to 0, and
        /// SeletionPositionChanged sets it from the command parameter.
        /// </summary>
        private int _currentPosition = -1;
        /// <summary>
        /// Incremented by every InitStockPoolGrid call. A call whose number is no longer current
        /// after its await discards its data. For example, call A takes 1 and call B takes 2; if A
        /// finishes last, 1 != 2 and A's rows are dropped.
        /// </summary>
        private int _stockPoolRequest = 0;
        /// <summary>
        /// Plain property with no change notification of its own. It guards BackTestCommand and
        /// ResetCommand against re-entry and mirrors its state into the overlay and
        /// HasRuningFocusable. After a backtest completes, the final step of InitChart is what
        /// clears it.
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
                    // _loading stays null until Initialize has found the template part, so early
                    // toggles only update HasRuningFocusable.
                    if (_loading != null)
                        _loading.Visibility = Visibility.Visible;
                    HasRuningFocusable = false;
                }
                else
                {
                    if (_loading != null)
                    {
                        _loading.Visibility = Visibility.Collapsed;
                        // Clears the overlay's progress data so the next run starts from an empty
                        // display.
                        _loading.ClearData();
                    }
                    HasRuningFocusable = true;

                }
            }
        }

        /// <summary>
        /// 持仓索引
        /// </summary>
        public string PositionIndex
        {
            get { return (string)GetValue(PositionIndexProperty); }
            set { SetValue(PositionIndexProperty, value); }
        }

        /// <summary>
        /// 执行中
        /// </summary>
        public bool HasRuningFocusable
        {
            get { return (bool)GetValue(HasRuningFocusableProperty); }
            set { SetValue(HasRuningFocusableProperty, value); }
        }

        /// <summary>
        /// 模型类别
        /// 0、无参数值
        /// 1、手动调整
        /// 2、无参数值 随机
        ///  3、手动调整 随机
        /// </summary>
        public int ModelType
        {
            get { return (int)GetValue(ModelTypeProperty); }
            set { SetValue(ModelTypeProperty, value); }
        }

        /// <summary>
        /// 模型选择框的值改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnSelectedModelItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callbacks receive the owner as a DependencyObject; anything else is ignored.
            if (!(d is QuaberixAlphaQuantBackTesting uc)) return;

            uc.SelectedModelItemChanged();
        }

        /// <summary>
        /// Re-fetches the selected model by ModelId to read its FactorSource. From it, ModelType is
        /// derived and the custom-weight option is added or removed. When the query fails or the
        /// model has no factors, ModelType becomes 0.
        /// </summary>
        private async void SelectedModelItemChanged()
        {
            if (SelectedModelItem == null) return;
            // The error result is filled through the out argument and is checked after the query
            // completes, whatever Item1 is.
            var resultAsync = await Context.ApiService.QueryAsync(new ApiStrategyModel()
            {
                ModelId = SelectedModelItem.ModelId
            }, new ApiStrategyModel(),
            out Result<string> message);
            if (resultAsync.Item1)
            {
                var result = resultAsync.Item2;
                if (result != null && result.FactorSource != null && result.FactorSource.Count() > 0)
                {
                    if (result.FactorSource != null && result.FactorSource.Count() > 0)
                    {
                    // ModelType becomes 1 when any factor has a nonzero weight with FactorOper
                    // other than 100, or any factor has a min or max bound; otherwise it is 0. For
                    // example, one factor with weight 0.5, FactorOper 100 and no bounds gives
                    // ModelType 0.
                    bool bWeight = result.FactorSource.Any(c => c.FactorWeight != 0 && c.FactorOper != 100);
                    if (bWeight)
                    {
                        // 选用的因子权重中非默认权重
                        ModelType = 1;
                    }
                    else if (result.FactorSource.Any(c => c.FactorMaxValue != null || c.FactorMinValue != null))
                    {
                        // 无参数值修改有参数值
                        ModelType = 1;
                    }
                    else
                    {
                        ModelType = 0;
                    }
                }
                else
                {
                    ModelType = 0;
                }
                    // A nonzero weight with FactorOper 100 means the model carries its own
                    // weights. In the 0.5/100 example above, hasDefine is true, so the key 2 entry
                    // is offered and selected.
                    bool hasDefine = result.FactorSource.Any(c => c.FactorWeight != 0 && c.FactorOper == 100);
                    if (hasDefine)
                    {
                        // Adds the entry only once. If it is already present, GeneWeight and
                        // IsEnableWeight are left as they are.
                        if (StockWeightSources.FirstOrDefault(p => p.Key == 2) == null)
                        {
                            StockWeightSources.Add(new KeyValueModel() { Key = 2, Value = "自定义权重" });
                            GeneWeight = StockWeightSources.FirstOrDefault(p => p.Key == 2);
                            IsEnableWeight = false;
                        }
                    }
                    else
                    {
                        // The entry is removed only when IsEnableWeight is false, which happens
                        // only after this method injected it.
                        if (!IsEnableWeight)
                        {
                            var item = StockWeightSources.FirstOrDefault(p => p.Key == 2);
                            if (item != null)
                            {
                                StockWeightSources.Remove(item);
                                // Falls back to the key 0 entry, the same one ResetCommand
                                // selects.
                                GeneWeight = StockWeightSources.FirstOrDefault(p => p.Key == 0);
                                IsEnableWeight = true;
                            }
                        }
                    }
                }
                else
                {
                    // A failed query leaves the weight list untouched and only resets ModelType.
                    ModelType = 0;
                }
            }

            // Checked separately from Item1, so a nonzero error code is reported even when data
            // was returned; the message box is queued on the application dispatcher.
            if (message.ErrorNo != "0")
            {
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    Context.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", $"{"查询策略模型失败"}({message.ErrorInfo})");

                }));
            }
        }

        /// <summary>
        /// 策略模型
        /// </summary>
        public ApiStrategyModel SelectedModelItem
        {
            get { return (ApiStrategyModel)GetValue(SelectedModelItemProperty); }
            set { SetValue(SelectedModelItemProperty, value); }
        }

        /// <summary>
        /// 按照因子平均
        /// </summary>
        public bool IsEnableWeight
        {
            get { return (bool)GetValue(IsEnableWeightProperty); }
            set { SetValue(IsEnableWeightProperty, value); }
        }

        /// <summary>
        /// 持仓索引
        /// </summary>
        public int ProfitPosition
        {
            get { return (int)GetValue(ProfitPositionProperty); }
            set { SetValue(ProfitPositionProperty, value); }
        }

        /// <summary>
        /// 股票照池
        /// </summary>
        public AlphaStockPoolModel SelectedStockPoolItem
        {
            get { return (AlphaStockPoolModel)GetValue(SelectedStockPoolItemProperty); }
            set { SetValue(SelectedStockPoolItemProperty, value); }
        }

        /// <summary>
        /// 开始日期
        ///  类型为DateTime?时 DatePicker 传null会报错
        /// </summary>
        public DateTime StartTime
        {
            get { return (DateTime)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndTime
        {
            get { return (DateTime)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        /// <summary>
        /// 收益周期
        /// </summary>
        public int ProfitPeriod
        {
            get { return (int)GetValue(ProfitPeriodProperty); }
            set { SetValue(ProfitPeriodProperty, value); }
        }

        private static void OnProfitPeriod(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is QuaberixAlphaQuantBackTesting uc)) return;
            if (uc.SelectedBackTestStockModel == null) return;
            // The period number's text is used as the chart symbol; for example, ProfitPeriod 3
            // redraws under symbol "3".
            uc.InitChart(((int)e.NewValue).ToString(), uc.SelectedBackTestStockModel.BackTestResult, (int)e.NewValue);
        }

        /// <summary>
        /// 模型集合
        /// </summary>
        public ObservableCollection<ApiStrategyModel> ModelInfoCollection
        {
            get { return GetValue(() => ModelInfoCollection); }
            set { SetValue(() => ModelInfoCollection, value); }
        }

        /// <summary>
        /// 股票池集合
        /// </summary>
        public ObservableCollection<AlphaStockPoolModel> StockPoolCollection
        {
            get { return GetValue(() => StockPoolCollection); }
            set { SetValue(() => StockPoolCollection, value); }
        }

        /// <summary>
        /// 回测返回值
        /// </summary>
        public ObservableCollection<BackTestStockModel> BackTestModelSource { get; set; } = null;

        /// <summary>
        /// Keys are counts of years. PeriodSelectedItem.Key becomes timeperiod in
        /// GetBackTestParameter, so key 2 spans the two years ending yesterday.
        /// </summary>
        public ObservableCollection<KeyValueModel> PeriodSource { get; set; } = null;

        /// <summary>
        /// 股票组合
        /// </summary>
        public ObservableCollection<StockPoolComponent> BackTestModelRateSource { get; set; } = null;

        public BackTestStockModel DataGridSelectedItem
        {
            get { return (BackTestStockModel)GetValue(DataGridSelectedItemProperty); }
            set { SetValue(DataGridSelectedItemProperty, value); }
        }

        public KeyValueModel PeriodSelectedItem
        {
            get { return GetValue(() => PeriodSelectedItem); }
            set { SetValue(() => PeriodSelectedItem, value); }
        }

        /// <summary>
        /// Filled from the StockWeightType enum, filtered by configuration, in the constructor.
        /// SelectedModelItemChanged may append or remove a key 2 entry at run time.
        /// </summary>
        public ObservableCollection<KeyValueModel> StockWeightSources { get; set; }

        /// <summary>
        /// Its Key is sent as factor_weight_type; BackTestCommand dereferences it, so a null
        /// selection raises an exception that the command catches and logs.
        /// </summary>
        public KeyValueModel GeneWeight
        {
            get { return GetValue(() => GeneWeight); }
            set { SetValue(() => GeneWeight, value); }
        }
        #endregion

        #region 回测
        /// <summary>
        /// 校验数据
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool Check(out string message)
        {
            // Cheap local checks that run before any service call. The first failing rule sets the
            // message and returns false: a model, a stock pool, and a start date strictly before
            // the end date are all required.
            message = string.Empty;
            if (this.SelectedModelItem == null)
            {
                message = "请选择模型名称";
                return false;
            }
            if (this.SelectedStockPoolItem == null)
            {
                message = "请选择股票池";
                return false;
            }
            // Equal dates are rejected as well, because the comparison is >=.
            if (this.StartTime >= this.EndTime)
            {
                message = "请选中日期";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取回测需要的参数
        /// </summary>
        /// <param name="stockpool"></param>
        /// <param name="model"></param>
        /// <param name="timeperiod"></param>
        /// <param name="modelType"></param>
        /// <param name="geneWeight"></param>
        /// <returns></returns>
        private async Task<BackTestParameter> GetBackTestParameter(AlphaStockPoolModel stockpool, ApiStrategyModel model, int timeperiod, int modelType, int geneWeight)
        {
            // Runs on a thread-pool thread and returns the finished parameter. System settings
            // come from the data service, or from the cached default when nothing is stored. The
            // stock pool is queried again to obtain its member codes.
            return await Task.Run(async () =>
            {

                BackTestParameter parm = new BackTestParameter();

                // 系统设置 
                var sysSetting = Context.DataService.Query<SysSettingModel>()?.FirstOrDefault();
                if (sysSetting == null)
                {
                    sysSetting = FactorStockCacheService.DefaultSysSettingModel;
                }

                // With a null pool, StockPoolID, CodeList and factor_calc_gear keep whatever
                // defaults BackTestParameter gives them.
                if (stockpool != null)
                {
                    parm.StockPoolID = stockpool.ID;
                    parm.StockPoolName = stockpool.Name;
                    // On failure only an error box is queued; the parameter is still returned,
                    // without codes.
                    var resultAsync = await Context.ApiService.QueryAsync(AlphaStockPoolHelper.GetApiModelItem(stockpool), new ApiStockPool(),
                    out Result<string> message);
                    if (resultAsync.Item1)
                    {
                        var data = resultAsync.Item2;
                        // Each member becomes a quoted "code.market" token, with the market cut to
                        // its first 4 characters, and tokens are joined by commas. For example,
                        // code 000001 with market ABCDE gives "000001.ABCD"; a market shorter than
                        // 4 characters, such as AB, is kept whole.
                        parm.CodeList = string.Join(",", data.Underlying.Select(s => $"\"{s.StockCode}.{(string.IsNullOrEmpty(s.MarketCode) || s.MarketCode.Length < 4 ? s.MarketCode : s.MarketCode.Substring(0, 4))}\""));
                        // 股票池证券总数量小于设置的上限时，分层数设为0
                        if (data.Underlying.Count < sysSetting.Gear)
                            parm.AdvancedParams.factor_calc_gear = 0;
                        else
                            parm.AdvancedParams.factor_calc_gear = sysSetting.Gear;
                    }
                    else
                    {
                        Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                        {
                            Context.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", $"{"查询股票池失败"}({message.ErrorInfo})");

                        }));
                    }
                }

                // The window is anchored to yesterday and reaches back timeperiod years; StartTime
                // and EndTime are not read here.
                parm.EndDate = DateTime.Now.AddDays(-1);
                parm.StartDate = parm.EndDate.AddYears(-timeperiod);
                parm.StartBalance = 10000000; // 1000W
                parm.ModelID = model.ModelId;
                parm.ModelName = model.ModelName;
                parm.StrategyName = model.ModelName;
                parm.StrategyType = 0;
                parm.BusinessType = 0;
                parm.Frequency = "1d";
                parm.AdvancedParams.model_calc_type = modelType;
                parm.AdvancedParams.factor_weight_type = geneWeight;
                parm.AdvancedParams.evalue_period = 0;
                parm.AdvancedParams.factor_calc_type = sysSetting.FactorMethod;
                // Both settings are divided by 10000 to get a ratio; for example, a stored 15
                // becomes 0.0015.
                parm.AdvancedParams.position_cost_ratio = sysSetting.TWareHouseRate / 10000d;
                parm.AdvancedParams.exposure_error = sysSetting.Exception / 10000d;
                parm.BasicParams.benchmark_code = sysSetting.Index;
                parm.BasicParams.position_frequency = sysSetting.TWareHousePeriod;
                // Narrowed to float because UpDownLimit is declared float.
                parm.UpDownLimit = (float)sysSetting.UpDownRate;

                return parm;
            });

        }

        /// <summary>
        /// 回测命令实现
        /// </summary>
        public ICommand BackTestCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand; state between clicks is
                // shared only through IsRunning and the control's properties.
                return new RelayCommand<object>(async c =>
                {
                    // Ignores clicks while a previous run, or a chart load that also sets
                    // IsRunning, is still active.
                    if (IsRunning) return;

                    // Set before any await, so clicks made during validation or parameter building
                    // are ignored too.
                    IsRunning = true;

                    try
                    {
                        if (!Check(out string message))
                        {
                            IsRunning = false;
                            Context.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", message);
                            return;
                        }
                        // 需要先校验
                        var sucess = await ValidateBackTestInfo(
                            new AlphaStockPoolModel()
                            {
                                ID = SelectedStockPoolItem.ID,
                                Name = SelectedStockPoolItem.Name,
                                Description = SelectedStockPoolItem.Description
                            },
                            new ApiStrategyModel()
                            {
                                ModelId = SelectedModelItem.ModelId,
                                ModelName = SelectedModelItem.ModelName
                            }, ModelType);

                        // ValidateBackTestInfo has already shown its own message, so only the
                        // running state is reset here.
                        if (!sucess)
                        {
                            this.IsRunning = false;
                            return;
                        }

                        // The pool and model are passed as new objects carrying only the fields
                        // shown; PeriodSelectedItem.Key supplies the year span.
                        var param = await GetBackTestParameter(
                            new AlphaStockPoolModel()
                            {
                                ID = SelectedStockPoolItem.ID,
                                Name = SelectedStockPoolItem.Name,
                                Description = SelectedStockPoolItem.Description
                            },
                            new ApiStrategyModel()
                            {
                                ModelId = SelectedModelItem.ModelId,
                                ModelName = SelectedModelItem.ModelName
                            }, PeriodSelectedItem.Key, ModelType, GeneWeight.Key);
                        // IsRunning stays true after Start; the completion, error or cancel
                        // handlers registered in the constructor clear it.
                        var backtestReuslt = await Context.BackTestService.Start(param);
                    }
                    catch (Exception ex)
                    {
                        // Failures anywhere in the sequence end the run state and are only logged,
                        // with no message box.
                        IsRunning = false;
                        Context.Log.LogException(ex);
                    }
                });
            }
        }
        #endregion
        #region 清空参数重新执行回测
        /// <summary>
        /// 清空参数
        /// </summary>
        public ICommand ResetCommand
        {
            get
            {
                // Restores the same defaults the constructor and InitData choose. It is ignored
                // while a run is active.
                return new RelayCommand<object>(c =>
                {
                    if (IsRunning) return;

                    // This assignment starts the asynchronous model re-query, which can overwrite
                    // the ModelType of 0 set on the next line once it finishes.
                    this.SelectedModelItem = ModelInfoCollection.FirstOrDefault();
                    this.ModelType = 0;
                    this.GeneWeight = StockWeightSources.FirstOrDefault(p => p.Key == 0);
                    this.ProfitPosition = 0;
                    this.SelectedStockPoolItem = StockPoolCollection.FirstOrDefault(); ;
                    this.StartTime = DateTime.Now.AddYears(-1);
                    this.EndTime = DateTime.Now;
                    // Key 2 matches the constructor's default selection of two years.
                    this.PeriodSelectedItem = PeriodSource.FirstOrDefault(p => p.Key == 2);
                });
            }
        }
        #endregion

        #region 选择改变，持仓改变重新生成收益曲线、股票池组合
        #region 左列表
        public ICommand SeletionChanged
        {
            get
            {
                // The command parameter is the DataGrid itself, not its selected item. Anything
                // else, or a row that is not a BackTestStockModel, is ignored.
                return new RelayCommand<object>(ex =>
                {
                    if (ex == null) return;
                    var dataGrid = ex as DataGrid;
                    if (dataGrid == null) return;
                    var backTestStockModel = dataGrid.SelectedItem as BackTestStockModel;
                    if (backTestStockModel == null) return;
                    // Redraws the curves using the row ID as the chart symbol and the current
                    // ProfitPeriod.
                    InitChart(backTestStockModel.ID, backTestStockModel.BackTestResult, ProfitPeriod);
                    // Selecting a row always shows position 0 first and keeps PositionIndex in
                    // step with it.
                    _currentPosition = 0;
                    this.PositionIndex = _currentPosition.ToString();
                    InitStockPoolGrid(backTestStockModel, 0);
                });
            }
        }
        #endregion

        #region 右列表
        public BackTestStockModel SelectedBackTestStockModel
        {
            get { return (BackTestStockModel)GetValue(SelectedBackTestStockModelProperty); }
            set { SetValue(SelectedBackTestStockModelProperty, value); }
        }

        /// <summary>
        /// 切换持仓天数
        /// </summary>
        public ICommand SeletionPositionChanged
        {
            get
            {
                // The parameter's text must parse as an integer; null or non-numeric input makes
                // the handler throw.
                return new RelayCommand<object>(ex =>
                {
                    var selected = SelectedBackTestStockModel;
                    if (selected == null) return;
                    _currentPosition = int.Parse(ex.ToString());
                    // Reloads the composition for the chosen position of the currently selected
                    // result.
                    InitStockPoolGrid(selected, _currentPosition);
                });
            }
        }

        #endregion

        #region 右列表股票池导出到文本
        /// <summary>
        /// 数据导出到以逗号为分割的文本
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                return new RelayCommand<object>(ex =>
                {
                    // Writes whatever the composition grid currently shows.
                    ExportData();
                });
            }
        }
        #endregion
        #endregion

        #region 系统设置
        /// <summary>
        /// 系统设置
        /// </summary>
        public ICommand SystemSettingCommand
        {
            get
            {
                return new RelayCommand<object>(ex =>
                {
                    // A fresh settings control is built for each dialog; the next backtest reads
                    // the saved settings through the data service in GetBackTestParameter.
                    SysSettingUC control = new SysSettingUC();
                    Common.Helper.WindowHelper.ShowDialog(Context.Window, control, "系统设置", "", Visibility.Collapsed);
                });
            }
        }

        public Visibility SystemSettingBtnVisibility
        {
            get { return (Visibility)GetValue(SystemSettingBtnVisibilitylProperty); }
            set { SetValue(SystemSettingBtnVisibilitylProperty, value); }
        }
        #endregion

        #region 初始化

        static QuaberixAlphaQuantBackTesting()
        {
            // Makes the control pick up the style keyed to this type, which supplies the PART_
            // elements Initialize searches for.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixAlphaQuantBackTesting), new FrameworkPropertyMetadata(typeof(QuaberixAlphaQuantBackTesting)));
        }

        public QuaberixAlphaQuantBackTesting()
        {
            if (Context == null)
                Context = new AlphaContext();

            BackTestModelSource = new ObservableCollection<BackTestStockModel>();

            BackTestModelRateSource = new ObservableCollection<StockPoolComponent>();

            StockWeightSources = new ObservableCollection<KeyValueModel>();

            ModelInfoCollection = new ObservableCollection<ApiStrategyModel>();

            StockPoolCollection = new ObservableCollection<AlphaStockPoolModel>();

            if (PeriodSource == null)
                PeriodSource = new ObservableCollection<KeyValueModel>();
            // Keys are year counts consumed by GetBackTestParameter.
            PeriodSource.Add(new KeyValueModel() { Key = 1, Value = "最近一年" });
            PeriodSource.Add(new KeyValueModel() { Key = 2, Value = "最近两年" });
            PeriodSource.Add(new KeyValueModel() { Key = 5, Value = "最近五年" });
            PeriodSource.Add(new KeyValueModel() { Key = 10, Value = "最近十年" });
            PeriodSelectedItem = PeriodSource.FirstOrDefault(p => p.Key == 2);

            // GeneWeight takes the first configured entry, so it is null if the filter leaves the
            // list empty.
            Context.ConfigService.FilterDictionaryForEnum<StockWeightType>(StockWeightSources, Context.ConfigService.ApiImpConfig.WeightSouce);
            GeneWeight = StockWeightSources.FirstOrDefault();
            // Service events may be raised off the UI thread, so each handler marshals its UI work
            // to the dispatcher.
            Context.BackTestCompleteEventHandler += Context_BackTestCompleteEventHandler;
            Context.BackTestErrorEventHandler += Context_BackTestErrorEventHandler;
            Context.BackTestProgressEventHandler += (a, b) =>
            {
                if (b == null) return;
                // Invoke is synchronous, so the thread raising progress waits until the overlay
                // has been updated.
                Dispatcher.Invoke(() =>
                {
                    _loading?.SetProgressInfo(a, b);
                });
            };

            // A cancel with null arguments is ignored and leaves the control in the running state.
            Context.BackTestService.BackTestCancleEventHandler += (a, b) =>
            {
                if (b == null) return;
                Dispatcher.Invoke(() =>
                {
                    IsRunning = false;
                });
            };

            Context.BackTestService.BackTestStopFailedEventHandler += (a, b) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A generic failure text is used when the service supplies no message.
                    Context.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", !string.IsNullOrEmpty(b) ? b : "停止回测失败！");
                }));
            };

            // Data loading waits for Loaded because the template parts looked up in Initialize
            // exist only after the template is applied.
            this.Loaded += QuaberixAlphaQuantBackTesting_Loaded;
        }

        private void QuaberixAlphaQuantBackTesting_Loaded(object sender, RoutedEventArgs e)
        {

            // Loaded can fire again when the control re-enters the visual tree; this guard keeps
            // one aggregator subscription and one initial load.
            if (_isLoad) return;
            _isLoad = true;

            // Other components publish update kinds here; each kind refreshes only the matching
            // list or state.
            Context.EventAggregatorService.GetEvent<ProviderEvent<EventAggregateUpdateType>>().Subscribe(async m =>
            {
                switch (m)
                {
                    case EventAggregateUpdateType.StockPoolUpdate:
                        // The current ID is remembered so that the same pool is reselected after
                        // reloading; if it is gone, the first pool is chosen, or null when the
                        // list is empty.
                        var stockPoolId = string.Empty;
                        if (this.SelectedStockPoolItem != null)
                            stockPoolId = this.SelectedStockPoolItem.ID;
                        // Cleared before the query, so the list stays empty if the query fails.
                        this.StockPoolCollection.Clear();
                        var resultStockAsync = await Context.ApiService.QueryAsync<ApiStockPool>(new ApiStockPool(), new List<ApiStockPool>(),
                            out Result<string> messageStock);
                        if (resultStockAsync.Item1)
                        {
                            var ls = resultStockAsync.Item2;
                            foreach (var item in ls)
                            {
                                this.StockPoolCollection.Add(AlphaStockPoolHelper.GetModelItem(item));
                            }
                            var sItem = StockPoolCollection.FirstOrDefault(c => c.ID == stockPoolId);
                            if (sItem == null)
                            {
                                this.SelectedStockPoolItem = StockPoolCollection.FirstOrDefault();

                            }
                            else
                            {
                                this.SelectedStockPoolItem = sItem;
                            }
                        }
                        else
                        {
                            await Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Context.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", $"{"获取股票信息失败"}({messageStock.ErrorInfo})");

                            }));
                        }
                        break;
                    case EventAggregateUpdateType.StrategyModelUpdate:
                        var modelId = string.Empty;
                        if (this.SelectedModelItem != null)
                            modelId = this.SelectedModelItem.ModelId;
                        // Same pattern as the pool refresh: clear, refill, then reselect by
                        // ModelId or fall back to the first model.
                        ModelInfoCollection.Clear();
                        var resultStrategyAsync = await Context.ApiService.QueryAsync<ApiStrategyModel>(new ApiStrategyModel(),
                            new List<ApiStrategyModel>(),
                            out Result<string> messageStrategy);
                        if (resultStrategyAsync.Item1)
                        {
                            var lsStrategy = resultStrategyAsync.Item2;
                            // A null list leaves the collection empty and the selection unchanged.
                            if (lsStrategy != null)
                            {
                                foreach (var item in lsStrategy)
                                {
                                    this.ModelInfoCollection.Add(item);
                                }
                                var sItem = ModelInfoCollection.FirstOrDefault(c => c.ModelId == modelId);
                                if (sItem == null)
                                {
                                    this.SelectedModelItem = ModelInfoCollection.FirstOrDefault();

                                }
                                else
                                {
                                    this.SelectedModelItem = sItem;
                                }
                            }
                        }
                        else
                        {
                            await Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Context.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", $"{"查询股票池失败"}({messageStrategy.ErrorInfo})");

                            }));
                        }
                        break;
                    case EventAggregateUpdateType.FactorsUpdate:
                        // Factor edits change ModelType and the weight options but not the model
                        // list, so only the current model is re-queried.
                        SelectedModelItemChanged();
                        break;
                    case EventAggregateUpdateType.Refresh:
                        // Repeats the full initial load, including the template-part lookups in
                        // Initialize.
                        ReLoad();
                        break;
                }
            });
            // First load, after the subscription is in place so that later updates are not missed.
            ReLoad();
        }

        /// <summary>
        /// InitData is async void and is not awaited, so Initialize binds the combo boxes before
        /// the data arrives; because InitData refills the same collections in place, the bound
        /// combos update when it does.
        /// </summary>
        private void ReLoad()
        {
            // 加载数据
            InitData();
            // 图表_滚动条初始化
            Initialize();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            // Each lookup may return null when the template lacks that part; later code
            // null-checks _alphaChart, _loading and _modelDataGrid.
            _alphaChart = VisualTreeOper.FindFirstVisualChild<QuaberixAlphaChart>(this, "PART_AlphaChart");
            _loading = VisualTreeOper.FindFirstVisualChild<AlphaLoadingWait>(this, "loading");
            if (_loading != null)
                _loading.AlphaContext = Context;
            var cmbModel = VisualTreeOper.FindFirstVisualChild<HsComboBox>(this, "PART_Model");
            if (cmbModel != null)
            {
                cmbModel.ItemsSource = ModelInfoCollection;
                // Index 0 applies only if items are already loaded; InitData sets the selections
                // after its queries finish.
                cmbModel.SelectedIndex = 0;
            }

            var cmbStockPool = VisualTreeOper.FindFirstVisualChild<HsComboBox>(this, "PART_StockPool");
            if (cmbStockPool != null)
            {
                cmbStockPool.ItemsSource = StockPoolCollection;
                cmbStockPool.SelectedIndex = 0;
            }
            _modelDataGrid = VisualTreeOper.FindFirstVisualChild<HsDataGrid>(this, "PART_ModelDataGrid");
        }

        /// <summary>
        /// Raised by the backtest service, possibly on a worker thread. It shows the error and ends
        /// the running state on the UI thread.
        /// </summary>
        private void Context_BackTestErrorEventHandler(object sender, string errorMessage)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Context.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", errorMessage);
                    IsRunning = false;
                }));

            }
            else
            {
                Context.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", errorMessage);
                IsRunning = false;
            }
        }

        #region 加载数据
        /// <summary>
        /// Runs on the UI thread in this order: draw the curves, append and select the summary row,
        /// then publish the result to other aggregator subscribers.
        /// </summary>
        private void LinkData(BackTestResult result)
        {
            try
            {
                // InitChart is async void, so only exceptions thrown before its first await reach
                // this catch.
                InitChart(result.Key, result, ProfitPeriod);
                InitModelGrid(result.Key, result);
                Context.EventAggregatorService.GetEvent<ProviderEvent<BackTestResult>>().Publish(result);
            }
            catch (Exception ex)
            {
                Context.Log.LogException(ex);
                IsRunning = false;
            }
            finally
            {
            }
        }

        private void Context_BackTestCompleteEventHandler(object sender, BackTestResult result)
        {
            // A null result is dropped, and IsRunning remains true in that case.
            if (result == null) return;
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LinkData(result);
                }));
            }
            else
            {
                LinkData(result);
            }
        }

        /// <summary>
        /// 初始化图表
        /// </summary>
        private async void InitChart(string symbol, BackTestResult result, int period)
        {
            // Builds one curve per entry in BackTestInfo, fetching each gear's details in turn and
            // awaiting each fetch. Gear numbers sent to the service are 1-based positions, colors
            // use the 0-based position, and titles use GearNo.
            if (result == null ||
               result.BackTestInfo == null) return;

            List<AlphaChartSeries> lsSeries = new List<AlphaChartSeries>();
            int index = 0;

            // Shows the overlay while the details load; the final line clears it, which is how a
            // finished backtest leaves the running state.
            IsRunning = true;
            foreach (var b in result.BackTestInfo)
            {
                var gearInfo = new List<BackTestDetails>();
                gearInfo = await Context.BackTestService.GetBackTestResult(b.BackTestID, index + 1, period, result.BackTestParameter.StartDate, result.BackTestParameter.EndDate, 0);
                // A gear with no details gets no curve, but index still advances, so colors stay
                // tied to position. For example, with three gears where the second returns null,
                // the curves use colors 0 and 2.
                if (gearInfo != null)
                {
                    List<KeyValuePair<DateTime, double>> lsBacktestDetails = new List<KeyValuePair<DateTime, double>>();
                    gearInfo.ForEach(a =>
                    {
                        // Each point pairs the date with that gear's AlgorithmPeriodReturn.
                        lsBacktestDetails.Add(new KeyValuePair<DateTime, double>(a.DateTime, a.AlgorithmPeriodReturn));
                    });
                    lsSeries.Add(new AlphaChartSeries
                    {
                        Color = _colorTable[index],
                        Title = $"Q{b.GearNo}收益率",
                        DataSource = lsBacktestDetails,
                        Visible = true
                    });
                }
                index++;
            }
            // Replaces the chart with the new curves; if the chart part was not found, nothing is
            // drawn.
            _alphaChart?.ShowChartSeries(symbol.ToString(), lsSeries);

            IsRunning = false;

        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private async void InitData()
        {
            // Loads models and then pools, one after the other. Each failure leaves its collection
            // untouched and queues an error box; a model failure does not stop the pool query.
            var resultStrategyAsync = await Context.ApiService.QueryAsync<ApiStrategyModel>(new ApiStrategyModel(),
                new List<ApiStrategyModel>(),
                out Result<string> message);
            if (resultStrategyAsync.Item1)
            {
                var data = resultStrategyAsync.Item2;
                // The collections are refilled in place, and the first item of each is selected.
                this.ModelInfoCollection.Clear();
                foreach (var item in data)
                {
                    this.ModelInfoCollection.Add(item);
                }
                // Assigning the selection runs SelectedModelItemChanged, which re-queries the
                // model's factors.
                this.SelectedModelItem = ModelInfoCollection.FirstOrDefault();
            }
            else
            {
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    Context.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", $"{"查询策略模型失败"}({message.ErrorInfo})");

                }));
            }

            var resultStockAsync = await Context.ApiService.QueryAsync<ApiStockPool>(new ApiStockPool(), new List<ApiStockPool>(),
                out Result<string> messageStock);
            if (resultStockAsync.Item1)
            {
                var dataStock = resultStockAsync.Item2;
                this.StockPoolCollection.Clear();
                foreach (var s in dataStock)
                {
                    this.StockPoolCollection.Add(AlphaStockPoolHelper.GetModelItem(s));
                }
                // Null when the service returned no pools, which Check later reports.
                this.SelectedStockPoolItem = StockPoolCollection.FirstOrDefault();

            }
            else
            {
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    Context.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", $"{"股票池查询"}{messageStock.ErrorInfo}");

                }));
            }
        }
        #endregion
        #endregion

        #region 因子分析
        /// <summary>
        /// 初始化因子属性
        /// </summary>
        private void InitModelGrid(string primaryKey, BackTestResult result)
        {
            // Turns a result into a summary row. Rows accumulate in BackTestModelSource, one per
            // completed backtest, and the newest becomes the selection.
            if (result == null) return;
            if (result.BackTestParameter == null) return;
            var backTestStockModel = new BackTestStockModel();
            backTestStockModel.ID = primaryKey;
            backTestStockModel.StockPoolID = result.BackTestParameter.StockPoolID;
            backTestStockModel.ModelName = result.BackTestParameter.ModelName;
            // A model_calc_type of 0 gets the first label; any other value gets the custom label.
            backTestStockModel.ModelType = result.BackTestParameter.AdvancedParams.model_calc_type == 0 ? "无参数值" : "自定义组合";
            backTestStockModel.StockPool = result.BackTestParameter.StockPoolName;
            // position_frequency is cast to TWareHousePeriodType and shown using that value's enum
            // description.
            backTestStockModel.SiloPeriod = EnumHelper.GetDescription((TWareHousePeriodType)result.BackTestParameter.BasicParams.position_frequency);
            backTestStockModel.BackTestResult = result;
            this.BackTestModelSource.Add(backTestStockModel);
            this.SelectedBackTestStockModel = backTestStockModel;
            // Also moves the grid's own selection, since the grid may not reflect the bound
            // property immediately when the row is new.
            if (_modelDataGrid != null)
                _modelDataGrid.SelectedItem = backTestStockModel;
        }

        /// <summary>
        /// 加载股票组合数据列表
        /// </summary>
        private async void InitStockPoolGrid(BackTestStockModel backTestStockModel, int position)
        {
            // Replaces the composition grid with the holdings of one result at one position index.
            if (backTestStockModel == null) return;
            var request = ++_stockPoolRequest;
            // Cleared before the fetch, so the old rows disappear while the new ones load.
            this.BackTestModelRateSource.Clear();
            var ls = await Context.BackTestService.GetStockPoolComponentByPosition(backTestStockModel.BackTestResult, position);
            // A later call has already started, so this call's data is stale and is dropped.
            if (request != _stockPoolRequest) return;

            foreach (var item in ls)
            {
                this.BackTestModelRateSource.Add(item);
            }
        }
        #endregion

        #region 导出数据

        /// <summary>
        /// 导出数据到文本，每个持仓的股票组合
        /// </summary>
        private void ExportData()
        {
            // Nothing is exported without a selected model; the rows written are whatever
            // BackTestModelRateSource currently holds.
            if (SelectedModelItem == null) return;
            string fileName = AppDomain.CurrentDomain.BaseDirectory;
            SaveFileDialog sfd = new SaveFileDialog()
            {
                Filter = @"Excel文件(*.csv)|*.csv",
                FilterIndex = 1,
                FileName = "股票组合",
                RestoreDirectory = true
            };

            // ShowDialog returns a nullable bool; only an explicit true writes the file.
            bool? result = sfd.ShowDialog();
            if (result == true)
            {
                // ToList copies the rows, so the grid can change while the file is being written
                // without affecting the loop.
                ExportShowDataToFile(sfd.FileName, BackTestModelRateSource.ToList());
            }
        }

        private void ExportShowDataToFile(String path, List<StockPoolComponent> dtSource)
        {

            // Missing parent folders are created first, so FileStream can open the path.
            var file = new FileInfo(path);
            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }
            try
            {
                // FileMode.Create overwrites an existing file. Encoding.UTF8 writes a byte-order
                // mark at the start.
                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                using (StreamWriter sw = new StreamWriter(fileStream, Encoding.UTF8))
                {
                    string firstLine = string.Format("{0},{1},{2}", "证券代码", "证券名称", "比例");
                    sw.WriteLine(firstLine);
                    foreach (StockPoolComponent item in dtSource)
                    {
                        // One line per holding, in the same column order as the header: code,
                        // name, weight.
                        string tempStr = string.Format("{0},{1},{2}",item.ProCode,item.Name,item.Weight);
                        sw.WriteLine(tempStr);
                    }
                }
                // Shown after the using blocks have disposed the writer, so the file is complete
                // by then.
                Context.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "导出成功！");

            }
            catch (Exception ex)
            {
                // Any I/O or access failure is reported with the full exception text rather than
                // logged.
                Context.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", ex.ToString());

            }
        }
        #endregion

        #region 校验回测数据
        /// <summary>
        /// Server-side checks run before starting. The model must have factors and the pool must
        /// have members, and with ModelType 0 the pool needs at least 5 members. Each failure shows
        /// its own message and returns false.
        /// </summary>
        private async Task<bool> ValidateBackTestInfo(AlphaStockPoolModel stockpool, ApiStrategyModel model, int modelType)
        {
            if (model == null)
            {
                Context.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "请选择策略模型");
                return false;
            }
            if (stockpool == null)
            {
                Context.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "请选择股票池");
                return false;
            }
            // Runs on the thread pool; message boxes are queued through the control's Dispatcher,
            // and each one is awaited before the result is returned.
            var falg = await Task.Run(async () =>
            {
                var resultStrategyAsync = await Context.ApiService.QueryAsync(new ApiStrategyModel()
                {
                    ModelId = model.ModelId
                }, new ApiStrategyModel(),
                        out Result<string> message);
                // A failed model query does not stop validation; only a successful query with no
                // factors rejects.
                if (resultStrategyAsync.Item1)
                {
                    var temp = resultStrategyAsync.Item2;
                    if (temp.FactorSource == null || !(temp.FactorSource.Count > 0))
                    {
                        await Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Context.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "请添加回测因子");
                        }));
                        return false;
                    }
                }
                var resultStockAsync = await Context.ApiService.QueryAsync(AlphaStockPoolHelper.GetApiModelItem(stockpool), new ApiStockPool(),
                out Result<string> messageStock);
                if (resultStockAsync.Item1)
                {
                    var resultStock = resultStockAsync.Item2;
                    if (resultStock.Underlying == null || !(resultStock.Underlying.Count > 0))
                    {
                        await Dispatcher.BeginInvoke(new Action(() =>
                          {
                              Context.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "请添加对应股票池");
                          }));

                        return false;
                    }
                    // For example, 4 members with ModelType 0 is rejected, 4 members with
                    // ModelType 1 passes, and 5 members passes for either type.
                    if (resultStock.Underlying.Count < 5 && modelType == 0)
                    {
                        await Dispatcher.BeginInvoke(new Action(() =>
                          {
                              Context.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "模型类别为无参数值时，股票池数量必须大于5");
                          }));
                        return false;
                    }
                }
                else
                {
                    // A failed pool query rejects the run, unlike a failed model query.
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Context.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", $"{"查询股票池失败"}({messageStock.ErrorInfo})");

                    }));
                    return false;
                }
                return true;
            });
            return falg;
        }
        #endregion
    }
}
