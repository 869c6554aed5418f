/*
 * Shows factor-return measures for backtest results as a WPF control. After the control first
 * loads, it subscribes to published BackTestResult messages and handles each one on the UI thread.
 * For every result it fetches the detail series of five groups, Q1 to Q5, averages the return
 * change over rising and falling trend segments, and upserts one row per result key into a rising
 * table and a falling table, adding a Q1 minus Q5 spread and an annualised rate. A second table
 * holds period returns for the group chosen by ProfitPosition, rebuilt for every entry in
 * CheckModelItems when that choice changes or the selection command fires.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler;
using QUABERIX.Core;
using TORREBEX.WPF.Core;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using OxyPlot;
using OxyPlot.Axes;
using ModulusFE;
using OxyPlot.Wpf;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Enums;
using TORREBEX.Log;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock
{
    public class QuaberixAlphaQuantFactorMeasure : ComponentBase
    {
        #region 变量定义区

        private int redSpace;

        private int greenSpace;

        private int blueSpace;

        #endregion

        #region 类属性



        #region 因子收益衡量 --表格数据源 --上涨

        /// <summary>
        /// One row per result Key holding each group's average return change over rising trend
        /// segments, filled and then updated in place by LoadSceneGrid.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<FactorMeasureModel> MarketUpSource { get; set; }

        #endregion


        #region 因子收益衡量 --表格数据源 --下跌

        /// <summary>
        /// One row per result Key holding each group's average return change over falling trend
        /// segments, maintained the same way as MarketUpSource.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<FactorMeasureModel> MarketDownSource { get; set; }

        #endregion

        #region 历史走势统计 --表格数据源

        /// <summary>
        /// One row per result Key with period returns for the selected group;
        /// LoadThermodynamicChart clears it before refilling.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<FactorMeasureModel> HistoryStatisticsSource { get; set; }
        #endregion

        #region 历史回测数据源
        /// <summary>
        /// LinkData appends one entry per incoming result, without checking whether a result with
        /// the same Key already arrived.
        /// </summary>
        public ObservableCollection<BackTestModelInfo> HistoryBacktestCollection { get; set; } = new ObservableCollection<BackTestModelInfo>();
        #endregion
        #endregion

        #region 模型组件基础配置

        #region 服务实例[允许多态]，初始化时加载对应实现
        /// <summary>
        /// 上下文
        /// </summary>
        public AlphaContext Context { get; set; } = new AlphaContext();
        #endregion

        #endregion



        #region 预览颜色默认使用方法
        private System.Windows.Media.Color sourceColor = System.Windows.Media.Color.FromArgb(255, 76, 137, 67);

        private System.Windows.Media.Color destColor = System.Windows.Media.Color.FromArgb(255, 188, 23, 12);




        #endregion

        #region 以Q5为基准的
        private double _extremeVal=8.5;
        #endregion


        /// <summary>
        /// Set on the first Loaded event so the message subscription is made once; WPF raises
        /// Loaded again whenever the control re-enters the visual tree, which would otherwise add
        /// duplicate handlers and process each result several times.
        /// </summary>
        private bool _isLoad = false;

        #region 统计收益率来源

        /// <summary>
        /// 统计收益率来源
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<KeyValueModel> ProfitSources { get;
            set;
        } = new System.Collections.ObjectModel.ObservableCollection<KeyValueModel>();

        #endregion


        #region 构造函数

        static QuaberixAlphaQuantFactorMeasure()
        {
            // Points the default style key at this type so that a theme style targeting this
            // control supplies its template instead of the base class's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixAlphaQuantFactorMeasure),
                new FrameworkPropertyMetadata(typeof(QuaberixAlphaQuantFactorMeasure)));
        }

        /// <summary>
        /// The three tables are created before InitProfitScource because setting ProfitPosition
        /// there fires OnProfitPositionChanged, which clears HistoryStatisticsSource;
        /// CheckModelItems is still null at that moment, so that first reload stops after the
        /// clear. Context already exists here because property initializers run before the
        /// constructor body.
        /// </summary>
        public QuaberixAlphaQuantFactorMeasure()
        {
            MarketUpSource = new System.Collections.ObjectModel.ObservableCollection<FactorMeasureModel>();
            MarketDownSource = new System.Collections.ObjectModel.ObservableCollection<FactorMeasureModel>();
            HistoryStatisticsSource =
                new System.Collections.ObjectModel.ObservableCollection<FactorMeasureModel>();

            InitProfitScource();

            //委托回调
            Context.BackTestErrorEventHandler += new BackTestErrorEvent((s, e) =>
            {

                // Backtest errors can be raised off the UI thread; in that case the message box is
                // shown through the dispatcher, otherwise directly.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Context.MessageBox.Show(e);
                    }));
                }
                else
                {
                    Context.MessageBox.Show(e);
                }


            });


            this.Loaded += new RoutedEventHandler((s, e) =>
            {
                if (_isLoad) return;
                _isLoad = true;
                Context.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<BackTestResult>>()
                    .Subscribe(message =>
                    {

                        // Published results are moved to the UI thread because LinkData changes
                        // bound collections and dependency properties.
                        if (!Dispatcher.CheckAccess())
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                LinkData(message);
                            }));
                        }
                        else
                        {
                            LinkData(message);

                        }
                    });


            });


            ThermoDynamics = Common.Helper.ThermoDynamicHelper.Instance.ThermoDynamics;
         

            // Starts empty, and the history table is rebuilt only from entries in this collection,
            // so it stays empty until items are added here.
            CheckModelItems = new ObservableCollection<BackTestModelInfo>();
        }
        #endregion

        #region 组件生命周期事件处理



        #region 通过此方法，可获取所有通过设计器添加的模型控件（注意是模型控件，不包括普通控件）。初始化操作可在此完成。
        /// <summary>
        /// 在TemplatePart被收集之后就马上去操作对应的UI元素，这样做是不可靠的，
        /// 因为这些TemplatePart可能还没初始化完成。OnApplyTemplate是一个最佳的
        /// 地方去抓住目标的Template的所有TemplatePart。当一个新的模板
        /// 应用到Control，OnApplyTemplate也会被调用。
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        #endregion


        #endregion

        #region 组件内部消息处理
        #region 获取历史收益
        /// <summary>
        /// 获取历史收益
        /// </summary>
        /// <param name="backTestResult"></param>
        /// <param name="positon"></param>
        private async Task<MarketPoint> SeekAverage(BackTestResult backTestResult,int positon,int period)
        {
            // Returns a default point when the group index is out of range or no details come
            // back. Otherwise it fetches the series for that group with its one-based position,
            // splits it into trend segments via AnalysisTrend, and for each direction averages the
            // change in AlgorithmPeriodReturn from segment start to segment end. Example: rising
            // segments from 1.0 to 4.0 and from 2.0 to 7.0 give Rise = (3 + 5) / 2 = 4, rounded to
            // CommonEx.Decimals.
            MarketPoint point = new MarketPoint();
            if (backTestResult == null || backTestResult.BackTestInfo == null ||
                backTestResult.BackTestInfo.Count <= positon) return point;
            var backtestDetails =await Context.BackTestService.GetBackTestResult(backTestResult.BackTestInfo[positon].BackTestID,positon+1,period,backTestResult.BackTestParameter.StartDate,backTestResult.BackTestParameter.EndDate,0);

            // DetailsCount is the length of the series; LoadSceneGrid uses the Q1 count as the
            // annualising denominator.
            if(backtestDetails!=null)
                point.DetailsCount = backtestDetails.Count();

            if (backtestDetails == null) return point;

            var lsTrend = Context.CalculateService.AnalysisTrend(backTestResult, null, backtestDetails);

            if (lsTrend == null || lsTrend.Count <= 0) return point;
            var riseTrends = lsTrend.Where(c => c.Direction == Direction.Rise)?.ToList();
            double rValue = 0;
            riseTrends.ForEach(r => {
                // Segment Start and End indices are used directly on backtestDetails, so
                // AnalysisTrend must return positions within that same list.
                rValue += (backtestDetails[r.End.Index].AlgorithmPeriodReturn - backtestDetails[r.Start.Index].AlgorithmPeriodReturn);
            });
            // With no rising segments, Rise keeps the MarketPoint default and no division by zero
            // occurs.
            if (riseTrends != null && riseTrends.Count > 0)
            {
                point.Rise = Math.Round(rValue / riseTrends.Count, CommonEx.Decimals);
            }
            var fallTrends = lsTrend.Where(c => c.Direction == Direction.Fall)?.ToList(); 
            double fValue = 0;

            fallTrends.ForEach(r => {
                fValue += (backtestDetails[r.End.Index].AlgorithmPeriodReturn - backtestDetails[r.Start.Index].AlgorithmPeriodReturn);
            });
            if (fallTrends != null&&fallTrends.Count()>0)
            {
                point.Fall = Math.Round(fValue / fallTrends.Count(), CommonEx.Decimals);
            }

            return point;
         
        }




        /// <summary>
        /// 回测结果集
        /// </summary>
        public ObservableCollection<BackTestModelInfo> CheckModelItems
        {
            get { return (ObservableCollection<BackTestModelInfo>)GetValue(CheckModelItemsProperty); }
            set { SetValue(CheckModelItemsProperty, value); }
        }
        /// <summary>
        /// 回测模型选中项
        /// </summary>
        public BackTestModelInfo CheckModelItem
        {
            get { return (BackTestModelInfo)GetValue(CheckModelItemProperty); }
            set { SetValue(CheckModelItemProperty, value); }
        }
       
        /// <summary>
        /// ProfitPeriod is passed as the period of every detail fetch. Its change callback only
        /// checks the target type, so a new period takes effect at the next reload, not
        /// immediately.
        /// </summary>
        public static readonly DependencyProperty ProfitPeriodProperty = DependencyProperty.Register(
       "ProfitPeriod", typeof(int), typeof(QuaberixAlphaQuantFactorMeasure),
       new FrameworkPropertyMetadata(
       default(int), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnProfitPeriod));
        /// <summary>
        /// 统计周期
        /// </summary>
        public int ProfitPeriod
        {
            get { return (int)GetValue(ProfitPeriodProperty); }
            set { SetValue(ProfitPeriodProperty, value); }
        }

        /// <summary>
        /// Registered without a change callback, so assigning a new CheckModelItems collection does
        /// not reload anything; LoadThermodynamicChart reads it only when triggered.
        /// </summary>
        public static readonly DependencyProperty CheckModelItemsProperty = DependencyProperty.Register(
        "CheckModelItems", typeof(ObservableCollection<BackTestModelInfo>), typeof(QuaberixAlphaQuantFactorMeasure),
        new FrameworkPropertyMetadata(
        null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// LinkData sets CheckModelItem to the first received result's model while nothing is
        /// selected; no change callback is attached here.
        /// </summary>
        public static readonly DependencyProperty CheckModelItemProperty = DependencyProperty.Register(
         "CheckModelItem", typeof(BackTestModelInfo), typeof(QuaberixAlphaQuantFactorMeasure),
          new FrameworkPropertyMetadata(
          null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public ICommand SelectionChangedCommand
        {
            get
            {
                // A new command is created on every read; whatever its parameter, it rebuilds the
                // history table for the current ProfitPosition and ProfitPeriod.
                return new RelayCommand<object>(c =>
                {
                    LoadThermodynamicChart(ProfitPeriod);

                });
            }
        }
        #endregion
        #region 数据获取
       
        #region 获取统计配置
        /// <summary>
        /// Selecting another return source fires OnProfitPositionChanged, which rebuilds the
        /// history table using that source's key as the group index.
        /// </summary>
        public static readonly DependencyProperty ProfitPositionProperty = DependencyProperty.Register(
     "ProfitPosition", typeof(KeyValueModel), typeof(QuaberixAlphaQuantFactorMeasure),
     new FrameworkPropertyMetadata(
     null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnProfitPositionChanged));

        public KeyValueModel ProfitPosition
        {
            get { return (KeyValueModel)GetValue(ProfitPositionProperty); }
            set { SetValue(ProfitPositionProperty, value); }
        }
        #endregion
        #endregion




        #endregion
        #region 消息回调函数

        #region 统计配置更新
        private static void OnProfitPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            QuaberixAlphaQuantFactorMeasure currentControl = d as QuaberixAlphaQuantFactorMeasure;
            currentControl.LoadThermodynamicChart(currentControl.ProfitPeriod);
        }
        #endregion

        #region 统计周期属性
        private static void OnProfitPeriod(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            QuaberixAlphaQuantFactorMeasure currentControl = d as QuaberixAlphaQuantFactorMeasure;

            if (currentControl == null)
            {
                return;
            }

        }

        #endregion

        #region 综合收益绑定事件U
        /// <summary>
        /// Runs fire-and-forget: callers continue while the five group fetches run one after
        /// another, so rows appear or update only after all five finish, and exceptions are not
        /// returned to the caller.
        /// </summary>
        private async void LoadSceneGrid(BackTestResult result, int period)
        { 
            FactorMeasureModel riseModel = new FactorMeasureModel();
            riseModel.ModelName = result.BackTestParameter.ModelName;
            riseModel.Id = result.Key;
            riseModel.BackTestReult = result;
            FactorMeasureModel fallModel = new FactorMeasureModel();
            fallModel.ModelName = result.BackTestParameter.ModelName;
            fallModel.Id = result.Key;
            fallModel.BackTestReult = result;
            // Positions 0 to 4 fill Q1 to Q5. Only the first call's DetailsCount is kept, so the
            // annualised rate uses the Q1 series length for every group.
            var point =await SeekAverage(result, 0, period);
            var detailsCounts = point.DetailsCount;
            riseModel.Q1 = point.Rise.DoubleToDouble();
            fallModel.Q1 = point.Fall.DoubleToDouble();
            point = await SeekAverage(result, 1,period);
            riseModel.Q2 = point.Rise.DoubleToDouble();
            fallModel.Q2 = point.Fall.DoubleToDouble();
            point = await SeekAverage(result, 2,period);
            riseModel.Q3 = point.Rise.DoubleToDouble();
            fallModel.Q3 = point.Fall.DoubleToDouble();
            point = await SeekAverage(result, 3,period);
            riseModel.Q4 = point.Rise.DoubleToDouble();
            fallModel.Q4 = point.Fall.DoubleToDouble();
            point = await SeekAverage(result, 4, period);
            riseModel.Q5 = point.Rise.DoubleToDouble();
            fallModel.Q5 = point.Fall.DoubleToDouble();
            // The spread is Q1 minus Q5; for example, Q1 = 6 and Q5 = -2 give 8.
            riseModel.Q1ANDQ5 = (riseModel.Q1 - riseModel.Q5).DoubleToDouble();
            fallModel.Q1ANDQ5 = (fallModel.Q1 - fallModel.Q5).DoubleToDouble();
             var molecule= DateTimeHelper.GetMoleculeByPeriod(period);

            if (detailsCounts != 0)
            {
                // Compounds the spread to a yearly rate: (1 + spread / 100) raised to molecule /
                // detailsCounts, minus 1, as a percent. Illustrative values: spread 8, molecule
                // 240 and 120 detail rows give (1.08^2 - 1) * 100 = 16.64. A zero count takes the
                // else branch, so the exponent never divides by zero.
                riseModel.YearRate = ((Math.Pow(1 + riseModel.Q1ANDQ5 / 100, molecule / (double)detailsCounts) - 1) * 100).DoubleToString();
                fallModel.YearRate = ((Math.Pow(1 + fallModel.Q1ANDQ5 / 100, molecule / (double)detailsCounts) - 1) * 100).DoubleToString(); ;

            }
            else
            {
                riseModel.YearRate = "0";
                fallModel.YearRate = "0";

            }
            // Upserts by result Key. An existing row keeps its identity so bound grids refresh in
            // place, and only the figures are copied, so ModelName and BackTestReult stay as first
            // set.
            var marketUp = MarketUpSource.FirstOrDefault(c => c.Id == riseModel.Id);
            if (marketUp != null)
            {
                marketUp.Q1 = riseModel.Q1;
                marketUp.Q2 = riseModel.Q2;
                marketUp.Q3 = riseModel.Q3;
                marketUp.Q4 = riseModel.Q4;
                marketUp.Q5 = riseModel.Q5;
                marketUp.Q1ANDQ5 = riseModel.Q1ANDQ5;
                marketUp.YearRate = riseModel.YearRate;
            }
            else
            {
                MarketUpSource.Add(riseModel);
            }
            var marketDown = MarketDownSource.FirstOrDefault(c => c.Id == fallModel.Id);

            if (marketDown != null)
            {
                marketDown.Q1 = fallModel.Q1;
                marketDown.Q2 = fallModel.Q2;
                marketDown.Q3 = fallModel.Q3;
                marketDown.Q4 = fallModel.Q4;
                marketDown.Q5 = fallModel.Q5;
                // The falling row's YearRate is copied on update as well, like the rising row.
                marketDown.Q1ANDQ5 = fallModel.Q1ANDQ5;
                marketDown.YearRate = fallModel.YearRate;
            }
            else
            {
                MarketDownSource.Add(fallModel);
            }

        }

        private void LoadSceneGrid()
        {
            // Starts a fire-and-forget recomputation of both trend tables for each entry in
            // CheckModelItems; the calls are not awaited, so fetches for different results
            // overlap.
            if (CheckModelItems == null) return;

             foreach (var info in CheckModelItems)
            {
                var result = info.BackTestResult;
                LoadSceneGrid(result, ProfitPeriod);

            }
        }

 
        private void InitProfitScource()
        {
            if(ProfitSources==null)
                ProfitSources = new System.Collections.ObjectModel.ObservableCollection<KeyValueModel>();
            ProfitSources.Clear();

            // With no configured return sources, all five groups Q1 to Q5 are offered with keys 0
            // to 4. Otherwise only the configured labels are kept, each keyed by its group
            // position.
            if (Context.ConfigService.ApiImpConfig.ProfitSouce.Count <= 0)
            {
                KeyValueModel model;
                for (var i = 0; i < 5; i++)
                {
                    model = new QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.KeyValueModel();
                    model.Key = i;
                    model.Value = string.Format("Q{0}收益率", i + 1);
                    ProfitSources.Add(model);
                }
            }
            else
            {
                KeyValueModel model;
                for (var i = 0; i < 5; i++)
                {
                    string val = string.Format("Q{0}收益率", i + 1);
                    // A label must match the generated text exactly, and its key stays equal to
                    // the group's BackTestInfo index even when earlier groups are skipped; for
                    // example, configured Q2 and Q4 give keys 1 and 3.
                    if (Context.ConfigService.ApiImpConfig.ProfitSouce.Exists(p => p == val))
                    {
                        model = new QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.KeyValueModel();
                        model = new QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.KeyValueModel();
                        model.Key = i;
                        model.Value = val;
                        ProfitSources.Add(model);
                    }

                }
            }
            // Assigning the first entry fires OnProfitPositionChanged and so reloads the history
            // table for that group.
            ProfitPosition = ProfitSources.FirstOrDefault();
        }

        /// <summary>
        /// 自定义公式修改处理
        /// </summary>
        private void CustomModelType(BackTestResult backTestResult)
        {

            // Both calculation types select the source keyed 0. The assignment goes through the
            // ProfitPosition callback and reloads the history table, and the selection becomes
            // null when configuration left out Q1.
            if (backTestResult.BackTestParameter.AdvancedParams.model_calc_type ==(int) ModelCalcType.Custom)
            {
                ProfitPosition = ProfitSources.FirstOrDefault(p => p.Key == 0);
            }
            else
            {
                ProfitPosition = ProfitSources.FirstOrDefault(p => p.Key == 0);
            }
        }
        private void LoadThermodynamicChart(int period)
        {
            // The table is cleared before the null checks, so a missing selection or item list
            // leaves it empty rather than showing old figures.
            HistoryStatisticsSource?.Clear();
            if (CheckModelItems == null || ProfitPosition == null) return;
            foreach (var item in this.CheckModelItems)
            {
                // ProfitPosition is null when ProfitSources is empty (see InitProfitScource); that
                // case returns above.
                LoadThermodynamicChart(item.BackTestResult, ProfitPosition.Key, period);
            }


           
        }
        /// <summary>
        /// Fire-and-forget: each result's fetch completes on its own, so rows reach
        /// HistoryStatisticsSource in completion order, not in CheckModelItems order. A key beyond
        /// the result's group count returns without adding a row.
        /// </summary>
        private async void LoadThermodynamicChart(BackTestResult result,int profit,int period)
        { 
            if(!(profit<result.BackTestInfo.Count)) return;
            if (result == null || result.BackTestInfo == null ||
                result.BackTestInfo.Count <= profit) return;
            // Fetches the selected group's series over the backtest's own date range;
            // SetHistroyStatisticsSource ignores a null or empty result.
            var lsBacktestDetails = await Context.BackTestService.GetBackTestResult(result.BackTestInfo[profit].BackTestID,profit+1,period,result.BackTestParameter.StartDate,result.BackTestParameter.EndDate,0);

            SetHistroyStatisticsSource(result, lsBacktestDetails);
            
        }

        public ObservableCollection<Common.ThermoDynamicModel> ThermoDynamics { get; set; }
        /// <summary>
        /// Recomputes the trend rows from the results stored on the falling-table rows, which share
        /// keys with the rising rows, then rebuilds the history table for the given period.
        /// </summary>
        private void ReLoad(int period)
        { 
            if (MarketDownSource != null)
            {
                foreach (var c in MarketDownSource)
                {
                    LoadSceneGrid(c.BackTestReult, period);

                }
            }
           
            LoadThermodynamicChart(period);

        }

        private void LinkData(object message)
        { 
            // The exact-type check excludes subclasses of BackTestResult.
            if (message.GetType() == typeof(BackTestResult))
            {
                var result = message as BackTestResult;
                if (result == null) return;


                // Trend rows start computing before the model entry is added, but they finish
                // later because LoadSceneGrid is not awaited.
                LoadSceneGrid(result, ProfitPeriod);
                BackTestModelInfo model =new BackTestModelInfo
                {
                    ID = result.BackTestParameter.ModelID,
                    BackTestResult = result,
                    Name=result.BackTestParameter.ModelName
                 
                }; 
                HistoryBacktestCollection.Add(model);
                // Only the first received result is auto-selected; later results leave an existing
                // selection alone.
                if(CheckModelItem==null)

                    CheckModelItem = model;

            }
          
        }

        #endregion



        #endregion

        #region 算法调用和实现

        /// <summary>
        /// 设置历史统计
        /// </summary>
        /// <param name="result"></param>
        /// <param name="source"></param>
        private void SetHistroyStatisticsSource(BackTestResult result, List<BackTestDetails> source)
        {
            // A null or empty series returns early, so any row already shown for this key keeps
            // its earlier figures.
            if (source == null || source.Count <= 0 || result == null || result.BackTestParameter == null) return;

            // Each figure is the change in AlgorithmPeriodReturn over a date window cut by
            // GetSectionList. New keys get a row appended, and existing keys have their row
            // updated in place, so bound grids see the change without the row being replaced.
            var model = HistoryStatisticsSource.FirstOrDefault(c => c.Id == result.Key);

            // The last detail row's date ends every to-date window: month, quarter, year and
            // twelve months.
            DateTime endTime = source.Last().DateTime;

            if (model == null)
            {
                model = new FactorMeasureModel();
                model.Id = result.Key;
                model.ModelName = result.BackTestParameter.ModelName;
                var source1 = GetSectionList(source, DateTimeHelper.StartMonth(0).Date, endTime);

                model.Month = GetBackTestDetailsAlgorithmPeriodReturn(source1);
                var endIndex = source.FindLastIndex(c => c.DateTime.Date == endTime.Date);
                
            
                var startIndex = source.FindLastIndex(c => c.DateTime.Date == DateTimeHelper.StartMonth(0).Date)-1;
                
                if (startIndex < 0) startIndex = 0;
                // Offsets -1 to -3 select DateTimeHelper's month windows for TailenderMonth,
                // PenulMonth and AntepenulMonth; each is bounded by that month's start and end,
                // not by endTime.
                var source2 = GetSectionList(source,
                    DateTimeHelper.StartMonth(-1), DateTimeHelper.EndMonth(-1));                
                model.TailenderMonth = GetBackTestDetailsAlgorithmPeriodReturn(source2);
                var source3 = GetSectionList(source,
                    DateTimeHelper.StartMonth(-2), DateTimeHelper.EndMonth(-2));
                model.PenulMonth = GetBackTestDetailsAlgorithmPeriodReturn(source3);
                var source4 = GetSectionList(source, DateTimeHelper.StartMonth(-3), DateTimeHelper.EndMonth(-3));
                model.AntepenulMonth = GetBackTestDetailsAlgorithmPeriodReturn(source4);
                model.StopTime = endTime.ToString("yyyy-MM-dd");



                var source5 = GetSectionList(source,DateTimeHelper.StartQuarter(), endTime);


                model.Quarter = GetBackTestDetailsAlgorithmPeriodReturn(source5);
                var source6 = GetSectionList(source, DateTimeHelper.StartYear(), endTime);

                model.Year = GetBackTestDetailsAlgorithmPeriodReturn(source6);
                var source7 = GetSectionList(source, DateTimeHelper.LasttlveMonth(), endTime);
                model.TwelveMonth = GetBackTestDetailsAlgorithmPeriodReturn(source7);


                HistoryStatisticsSource.Add(model);

            }
            else
            {
                // Recomputes every figure of the existing row with the same windows as the new-row
                // branch, so both branches must change together when a window is added.
                model.Id = result.Key;
                model.ModelName = result.BackTestParameter.ModelName;
                var source1 = GetSectionList(source, DateTimeHelper.StartMonth(0).Date, endTime);

                model.Month = GetBackTestDetailsAlgorithmPeriodReturn(source1);
             
            
                var source2 = GetSectionList(source,
                    DateTimeHelper.StartMonth(-1), DateTimeHelper.EndMonth(-1));
                model.TailenderMonth = GetBackTestDetailsAlgorithmPeriodReturn(source2);
                var source3 = GetSectionList(source,
                    DateTimeHelper.StartMonth(-2), DateTimeHelper.EndMonth(-2));
                model.PenulMonth = GetBackTestDetailsAlgorithmPeriodReturn(source3);
                var source4 = GetSectionList(source, DateTimeHelper.StartMonth(-3), DateTimeHelper.EndMonth(-3));
                model.AntepenulMonth = GetBackTestDetailsAlgorithmPeriodReturn(source4);
                model.StopTime = endTime.ToString("yyyy-MM-dd");



                var source5 = GetSectionList(source, DateTimeHelper.StartQuarter(), endTime);


                model.Quarter = GetBackTestDetailsAlgorithmPeriodReturn(source5);
                var source6 = GetSectionList(source, DateTimeHelper.StartYear(), endTime);

                model.Year = GetBackTestDetailsAlgorithmPeriodReturn(source6);
                var source7 = GetSectionList(source, DateTimeHelper.LasttlveMonth(), endTime);
                model.TwelveMonth = GetBackTestDetailsAlgorithmPeriodReturn(source7);

            }

        }
        /// <summary>
        /// 根据区域段起始结束时间，和起始位置查询区域段回测集合
        /// </summary>
        /// <param name="source"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private List<BackTestDetails> GetSectionList(List<BackTestDetails> source,DateTime start,DateTime end)
        {
            // An end at or before the start gives an empty list; this comparison uses full
            // timestamps, while the row filters below compare dates only.
            if (source == null || end <=start) 
                return new List<BackTestDetails>();


            // end1 is the last row on or before the end date, or -1 when every row is later; Take
            // then gets a non-positive count and returns nothing.
            int end1 = source.FindLastIndex(c => c.DateTime.Date <= end.Date);

            // Steps back one row before the first date in the window. The window then begins with
            // the last value before the period, so last minus first covers the whole period's
            // return. When no row reaches the start date, FindIndex gives -1 and the window is
            // empty.
            var source2 = source.FindIndex(c => c.DateTime.Date >= start.Date)-1;
            if (source2 < -1) return new List<BackTestDetails>();

            // A start on or before the first row gives -1, clamped to 0 so the window begins at
            // the first row. Example: rows for Jan 30, Jan 31, Feb 1, Feb 2 and Feb 28, with start
            // Feb 1 and end Feb 28, give source2 = 1 and end1 = 4, so Take(4) returns Jan 31 to
            // Feb 28.
            if (source2 < 0) source2 = 0;
            return source.Skip(source2).Take(end1 - source2+1)?.ToList();
        }
        /// <summary>
        /// 根据一段区间段内返回区域段平均收益
        /// </summary>
        /// <param name="soure"></param>
        /// <returns></returns>
        private string GetBackTestDetailsAlgorithmPeriodReturn(List<BackTestDetails> soure)
        {
            // No rows give zero in DoubleToString's format.
            if (soure == null || soure.Count <= 0)
            {
                return 0d.DoubleToString();
            }
            if (soure.Count==1)
            {
                // A single row has no earlier value to subtract, so its own AlgorithmPeriodReturn
                // is returned.
                return soure.FirstOrDefault().AlgorithmPeriodReturn.DoubleToString();
            }
            // Otherwise the result is last minus first, ignoring the rows between; for example,
            // 2.0 to 5.5 gives 3.5.
            return (soure.Last().AlgorithmPeriodReturn - soure.First().AlgorithmPeriodReturn).DoubleToString();
        }


        #endregion


    }
}
