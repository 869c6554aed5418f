/*
 * Builds a grid of chart panels and one statistics table from the AlphaLayout and PluginTypes
 * properties, then fills them with factor-analysis results for the batch id carried by each
 * published FactorAnalysisTestModel. Setting a non-null Context subscribes to that event, and
 * replacing PluginTypes rebuilds the panels through SetGrid and then clears them with an empty-id
 * ReLoadChart. Each event with an id cancels the previous load, records the id in _currentID and
 * starts ReLoadChart. ReLoadChart fetches six result sets one after another and hands each to the
 * panel whose ChartPluginType matches. SetGrid must have run before data arrives, because results
 * with no matching panel are dropped.
 */
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.Common.EventAggregatorService;
using QUABERIX.Component.Alpha.Common.EventAggregatorService.Event;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Core;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis
{
    /// <summary>
    /// Of these declared parts, only PART_Grid is looked up by the code below; it is the outer grid
    /// that receives the generated panel grid.
    /// </summary>
    [TemplatePart(Name = "PART_PlotViewSimLine", Type = typeof(PlotView))]
    [TemplatePart(Name = "PART_DataGridCount", Type = typeof(HsDataGrid))]
    [TemplatePart(Name = "PART_PlotViewStyleExpose", Type = typeof(PlotView))]
    [TemplatePart(Name = "PART_PlotViewIndusExpose", Type = typeof(PlotView))]
    [TemplatePart(Name = "PART_PlotViewStyleRate", Type = typeof(PlotView))]
    [TemplatePart(Name = "PART_PlotViewStyleIndus", Type = typeof(PlotView))]
    [TemplatePart(Name = "PART_Grid", Type = typeof(Grid))]
    public class QuaberixAlphaTestSimpleResult : Core.ComponentBase
    {
        #region 上下文
        /// <summary>
        /// Each assignment of a non-null context calls RegisterContext, which subscribes a new
        /// handler to that context's event aggregator.
        /// </summary>
        public static readonly DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(FactorAnalysisContext), typeof(QuaberixAlphaTestSimpleResult), new PropertyMetadata(null, OnContextChanged));

        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var temp = d as QuaberixAlphaTestSimpleResult;
            // A null new value changes nothing, so panels keep whatever they last showed.
            if (e.NewValue != null)
            {
                temp.RegisterContext();
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// These brushes are passed to OxyPlotHelper whenever a chart model is built or reset; with
        /// the null default the helper receives null brushes.
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty = DependencyProperty.Register("ChartBackground", typeof(SolidColorBrush), typeof(QuaberixAlphaTestSimpleResult), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartForegroundProperty = DependencyProperty.Register("ChartForeground", typeof(SolidColorBrush), typeof(QuaberixAlphaTestSimpleResult), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartGridLineBrushProperty = DependencyProperty.Register("ChartGridLineBrush", typeof(SolidColorBrush), typeof(QuaberixAlphaTestSimpleResult), new PropertyMetadata(null));
        public static readonly DependencyProperty ColumnChartUpBrushProperty = DependencyProperty.Register("ColumnChartUpBrush", typeof(SolidColorBrush), typeof(QuaberixAlphaTestSimpleResult), new PropertyMetadata(null));
        public static readonly DependencyProperty ColumnChartDownBrushProperty = DependencyProperty.Register("ColumnChartDownBrush", typeof(SolidColorBrush), typeof(QuaberixAlphaTestSimpleResult), new PropertyMetadata(null));

        /// <summary>
        /// The up and down heat-map brushes are used only for the four heat-map charts: style and
        /// industry exposure, and style and industry rate.
        /// </summary>
        public static readonly DependencyProperty HeatMapUpBrushProperty = DependencyProperty.Register("HeatMapUpBrush", typeof(SolidColorBrush), typeof(QuaberixAlphaTestSimpleResult), new PropertyMetadata(null));
        public static readonly DependencyProperty HeatMapDownBrushProperty = DependencyProperty.Register("HeatMapDownBrush", typeof(SolidColorBrush), typeof(QuaberixAlphaTestSimpleResult), new PropertyMetadata(null));

        /// <summary>
        /// Read by SetGrid as "rows,cols" using only the first and last character, so each count
        /// must be a single digit; the default "3,2" gives 3 rows by 2 columns, six cells.
        /// </summary>
        public static readonly DependencyProperty AlphaLayoutProperty = DependencyProperty.Register("AlphaLayout", typeof(string), typeof(QuaberixAlphaTestSimpleResult), new PropertyMetadata("3,2"));

        /// <summary>
        /// The order of the collection decides cell placement. The callback fires only when the
        /// collection instance is replaced, not when items are added to the existing one.
        /// </summary>
        public static readonly DependencyProperty PluginTypesProperty = DependencyProperty.Register("PluginTypes", typeof(ObservableCollection<ChartPluginType>), typeof(QuaberixAlphaTestSimpleResult), new PropertyMetadata(null, PluginCallBack));

        public SolidColorBrush ChartBackground
        {
            get { return (SolidColorBrush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        public SolidColorBrush ChartForeground
        {
            get { return (SolidColorBrush)GetValue(ChartForegroundProperty); }
            set { SetValue(ChartForegroundProperty, value); }
        }
        public SolidColorBrush ChartGridLineBrush
        {
            get { return (SolidColorBrush)GetValue(ChartGridLineBrushProperty); }
            set { SetValue(ChartGridLineBrushProperty, value); }
        }
        public SolidColorBrush ColumnChartUpBrush
        {
            get { return (SolidColorBrush)GetValue(ColumnChartUpBrushProperty); }
            set { SetValue(ColumnChartUpBrushProperty, value); }
        }

        public SolidColorBrush ColumnChartDownBrush
        {
            get { return (SolidColorBrush)GetValue(ColumnChartDownBrushProperty); }
            set { SetValue(ColumnChartDownBrushProperty, value); }
        }

        public SolidColorBrush HeatMapUpBrush
        {
            get { return (SolidColorBrush)GetValue(HeatMapUpBrushProperty); }
            set { SetValue(HeatMapUpBrushProperty, value); }
        }

        public SolidColorBrush HeatMapDownBrush
        {
            get { return (SolidColorBrush)GetValue(HeatMapDownBrushProperty); }
            set { SetValue(HeatMapDownBrushProperty, value); }
        }

        public string AlphaLayout
        {
            get { return (string)GetValue(AlphaLayoutProperty); }
            set { SetValue(AlphaLayoutProperty, value); }
        }

        public ObservableCollection<ChartPluginType> PluginTypes
        {
            get { return (ObservableCollection<ChartPluginType>)GetValue(PluginTypesProperty); }
            set { SetValue(PluginTypesProperty, value); }
        }

        /// <summary>
        /// Rebuilding the layout discards the old panels. The empty batch id makes ReLoadChart
        /// reset the new panels to blank styled charts and return before any fetch.
        /// </summary>
        static void PluginCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as QuaberixAlphaTestSimpleResult;
            if (control != null)
            {
                control.SetGrid();
                control.ReLoadChart(string.Empty, CancellationToken.None);
            }
        }
        #endregion

        #region 设置默认皮肤
        static QuaberixAlphaTestSimpleResult()
        {
            // Points the default style key at this type so the theme's template for this control
            // is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixAlphaTestSimpleResult), new FrameworkPropertyMetadata(typeof(QuaberixAlphaTestSimpleResult)));
        }
        #endregion


        #region Parts 定义

        /// <summary>
        /// Found in OnComponentContentInitialized, or lazily in SetGrid if PluginTypes is set
        /// before the template content exists.
        /// </summary>
        private Grid grid;
        private PlotView plotViewSimLine;
        private HsDataGrid dataGridCount;
        private PlotView plotViewStyleExpose;
        private PlotView plotViewIndusExpose;
        private PlotView plotViewStyleRate;
        private PlotView plotViewStyleIndus;

        #endregion

        /// <summary>
        /// Holds one SimpleChartUC per non-Statistics plugin type, in PluginTypes order.
        /// ReLoadChart matches results with Find, so if a type appears twice only the first panel
        /// is filled.
        /// </summary>
        List<SimpleChartUC> plotViewslst = new List<SimpleChartUC>();  //图的集合

        /// <summary>
        /// The statistics table created by SetGrid; it stays null until a Statistics entry is laid
        /// out, and the data-grid steps check for that.
        /// </summary>
        SimpleDataGridUC simpleDataGridUC = null;

        /// <summary>
        /// A single controller shared by the simple-rate line chart, with mouse-enter bound to the
        /// hover tracking command.
        /// </summary>
        IPlotController alphaController;

        /// <summary>
        /// Replaced for every new request; the previous source is cancelled so an older ReLoadChart
        /// stops at its next cancellation check.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// The id of the latest request. Each result block also compares its batchId to this value,
        /// as a second guard beside the token.
        /// </summary>
        private string _currentID = string.Empty;
        public QuaberixAlphaTestSimpleResult()
        {
            alphaController = new PlotController();
            alphaController.BindMouseEnter(Common.Helper.OxyPlotCommand.AlphaHoverTrack);
        }
        protected override void OnComponentContentInitialized(RoutedEventArgs e)
        {
            base.OnComponentContentInitialized(e);
            if (Context == null)
            {
                // Assigning the property goes through OnContextChanged, so this default context is
                // subscribed just like a supplied one.
                Context = new PureFactorAnalysisContext();
            }


            grid = Core.VisualTreeOper.FindFirstVisualChild<Grid>(this, "PART_Grid");
        }

        private void RegisterContext()
        {
            // Results arrive as a FactorAnalysisTestModel whose Id is the batch to load.
            Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisTestModel>>().Subscribe((c) =>
            {
                if (c != null && !string.IsNullOrEmpty(c.Id))
                {
                    try
                    {
                        // The id is stored before the old token is cancelled and the new one
                        // created, so any older load that is still running fails the batchId ==
                        // _currentID check from here on.
                        _currentID = c.Id;
                        _tokenSource?.Cancel();
                        _tokenSource = new CancellationTokenSource();
                        var token = _tokenSource.Token;
                        // ReLoadChart is async void and returns at its first await, so this
                        // handler does not wait for loading; its own try/catch handles failures
                        // while loading.
                        ReLoadChart(c.Id, token);
                    }
                    catch (Exception)
                    {

                    }

                }
                else
                {
                    // Only a null model clears the panels and the table; a model with an empty Id
                    // leaves them as they are, but both cases reach the error log below.
                    if (c == null && plotViewslst != null)
                    {
                        if (simpleDataGridUC != null)
                        {
                            simpleDataGridUC.PART_DataGridCount.ItemsSource = null;
                        }
                        foreach (var item in plotViewslst)
                        {
                            if (item.plotView != null)
                            {
                                SetDefaultOxyStyle(item.plotView);
                                item.ClearMapUC();
                            }
                        }

                    }

                    TORREBEX.WPF.Core.UcfContext.LogError("更新页面视图失败", null);
                }
            });
        }

        /// <summary>
        /// Clears every panel, then awaits six service calls in a fixed order. After each await it
        /// returns if the token was cancelled, and it applies the result only if batchId still
        /// equals _currentID. Example: if batch A is loading and batch B arrives, A's token is
        /// cancelled, so A returns after its pending call; B's load then fills the panels.
        /// </summary>
        public async void ReLoadChart(string batchId, CancellationToken token)
        {
            try
            {

            foreach (var item in plotViewslst)
            {
                if (item.plotView != null)
                {
                    // Replaces the model with an empty styled one so data from the previous batch
                    // disappears before the new fetches complete.
                    SetDefaultOxyStyle(item.plotView);  //图表信息置空
                    item.ClearMapUC();
                }
            }
            // The ItemsSource check keeps an already-empty table untouched.
            if (simpleDataGridUC != null && simpleDataGridUC.PART_DataGridCount != null && simpleDataGridUC.PART_DataGridCount.ItemsSource != null)
            {
                simpleDataGridUC.PART_DataGridCount.ItemsSource = null;
            }

            // An empty id only clears; PluginCallBack relies on this to blank freshly built
            // panels.
            if (string.IsNullOrEmpty(batchId))
            {
                return;
            }

            //简单收益折线
            var simpleRateInfos = await Context.FactorAnalysisService.GetSimpleRateInfo(batchId);
            if (token.IsCancellationRequested)
            {
                return;
            }
            #region simpleRateInfos
            if (batchId == _currentID)
            {
                // Needs at least one point in ChartSource; otherwise the line chart keeps the
                // blank model set above.
                if (simpleRateInfos != null && simpleRateInfos.ChartSource != null && simpleRateInfos.ChartSource.Count > 0)
                {
                    // Builds a combined column and line model, using the up and down brushes for
                    // positive and negative columns.
                    var model = OxyPlotHelper.Instance.GetColumnAndLineChartModel(simpleRateInfos.ChartSource, this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush, this.ColumnChartUpBrush, this.ColumnChartDownBrush);
                    //赋值给控件
                    var item = plotViewslst.Find(p => p.ChartPluginType == simpleRateInfos.PluginType);
                    if (item != null && model != null && item.plotView != null)
                    {
                        item.plotView.Model = model;
                        // Only this chart gets the shared hover controller; the heat maps keep
                        // their own controllers.
                        item.plotView.Controller = alphaController;
                        UpdateUI(item.plotView);
                    }
                }
            }

            #endregion

            //简单因子收益柱状图
            var simpleRateCountInfos = await Context.FactorAnalysisService.GetSimpleRateCountInfo(batchId);
            if (token.IsCancellationRequested)
            {
                return;
            }
            #region simpleRateCountInfos
            if (batchId == _currentID)
            {
                if (simpleRateCountInfos != null)
                {
                    if (simpleRateCountInfos.Param != null)
                    {
                        //绑定定DataGrid
                        if (simpleDataGridUC != null)
                        {
                            // Sets an empty list first, then the result. The `as` cast gives null
                            // when Param is not a List<RateCombineModel>, and that leaves the
                            // table with a null ItemsSource.
                            simpleDataGridUC.PART_DataGridCount.ItemsSource = new List<RateCombineModel>();  //先置空

                            var rateCombineModels = simpleRateCountInfos.Param as List<RateCombineModel>;

                            simpleDataGridUC.PART_DataGridCount.ItemsSource = rateCombineModels;
                        }
                    }
                }
            }

            #endregion

            //简单风格因子曝光图
            var simpleStyleExposure = await Context.FactorAnalysisService.GetSimpleStyleExposure(batchId);
            if (token.IsCancellationRequested)
            {
                return;
            }

            #region simpleStyleExposure
            if (batchId == _currentID)
            {
                if (simpleStyleExposure != null && simpleStyleExposure.Param != null)
                {
                    OxyPlot.PlotModel model = null;
                    // A Param of another type makes the cast return null, so model stays null and
                    // the panel keeps its blank chart.
                    var StyleExpose = simpleStyleExposure.Param as List<StyleExposureItem>;
                    if (StyleExpose != null)
                        model = OxyPlotHelper.Instance.GetHeatMapModel(StyleExpose, this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush, this.HeatMapUpBrush, this.HeatMapDownBrush);
                    //赋值给控件
                    var item = plotViewslst.Find(p => p.ChartPluginType == simpleStyleExposure.PluginType);
                    if (item != null && model != null && item.plotView != null)
                    {
                        item.plotView.Model = model;
                        // Passes the model just assigned to the panel as well, so the panel works
                        // with the same instance that the plot view shows.
                        item.SetPlotModel(item.plotView.Model);
                        UpdateUI(item.plotView);
                    }
                }
            }

            #endregion

            //简单行业因子曝光图
            var simpleInudsExposure = await Context.FactorAnalysisService.GetSimpleIndusExposure(batchId);
            if (token.IsCancellationRequested)
            {
                return;
            }
            #region simpleInudsExposure
            if (batchId == _currentID)
            {
                if (simpleInudsExposure != null && simpleInudsExposure.Param != null)
                {
                    OxyPlot.PlotModel model = null;
                    // Same pattern as the style exposure block, for the industry exposure list.
                    var InudsExpose = simpleInudsExposure.Param as List<IndusExposureItem>;
                    if (InudsExpose != null)
                        model = OxyPlotHelper.Instance.GetHeatMapModel(InudsExpose, this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush, this.HeatMapUpBrush, this.HeatMapDownBrush);
                    //赋值给控件
                    var item = plotViewslst.Find(p => p.ChartPluginType == simpleInudsExposure.PluginType);
                    if (item != null && model != null && item.plotView != null)
                    {
                        item.plotView.Model = model;
                        item.SetPlotModel(item.plotView.Model);
                        UpdateUI(item.plotView);
                    }

                }
            }

            #endregion


            //风格因子平均收益
            var simpleStyleRate = await Context.FactorAnalysisService.GetSimpleStyleRate(batchId);
            if (token.IsCancellationRequested)
            {
                return;
            }
            #region simpleStyleRate
            if (batchId == _currentID)
            {
                if (simpleStyleRate != null && simpleStyleRate.Param != null)
                {
                    OxyPlot.PlotModel model = null;
                    // Same heat-map path, for the style factor average rates.
                    var StyleRate = simpleStyleRate.Param as List<StyleRateItem>;
                    if (StyleRate != null)
                        model = OxyPlotHelper.Instance.GetHeatMapModel(StyleRate, this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush, this.HeatMapUpBrush, this.HeatMapDownBrush);
                    //赋值给控件
                    var item = plotViewslst.Find(p => p.ChartPluginType == simpleStyleRate.PluginType);
                    if (item != null && model != null && item.plotView != null)
                    {
                        item.plotView.Model = model;
                        item.SetPlotModel(item.plotView.Model);
                        UpdateUI(item.plotView);
                    }

                }
            }

            #endregion

            //行业因子平均收益
            var simpleIndusRate = await Context.FactorAnalysisService.GetSimpleIndusRate(batchId);
            if (token.IsCancellationRequested)
            {
                return;
            }

            #region simpleIndusRate
            if (batchId == _currentID)
            {
                if (simpleIndusRate != null && simpleIndusRate.Param != null)
                {
                    OxyPlot.PlotModel model = null;
                    // Same heat-map path, for the industry factor average rates; this is the last
                    // fetch of the sequence.
                    var InudsRate = simpleIndusRate.Param as List<IndusRateItem>;
                    if (InudsRate != null)
                        model = OxyPlotHelper.Instance.GetHeatMapModel(InudsRate, this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush, this.HeatMapUpBrush, this.HeatMapDownBrush);
                    //赋值给控件
                    var item = plotViewslst.Find(p => p.ChartPluginType == simpleIndusRate.PluginType);
                    if (item != null && model != null && item.plotView != null)
                    {
                        item.plotView.Model = model;
                        item.SetPlotModel(item.plotView.Model);
                        UpdateUI(item.plotView);
                    }

                }
            }

            #endregion

            // After all six results have been applied, a full collection is queued at Background
            // priority, so it runs after the dispatcher's pending higher-priority work.
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }), DispatcherPriority.Background);
            }
            catch (Exception)
            {
                // Any exception from the fetches or the model building ends the load here; panels
                // already filled keep their data and the rest stay blank.
                TORREBEX.WPF.Core.UcfContext.LogError("更新页面视图失败", null);
            }

        }
        private void UpdateUI(PlotView plotView)
        {
        }
        /// <summary>
        /// Gives the view a fresh PlotModel that has only the theme brushes applied, which drops
        /// any series and axes from the previous model.
        /// </summary>
        private void SetDefaultOxyStyle(PlotView plotView)
        {

            PlotModel model = new PlotModel();
            OxyPlotHelper.Instance.SetPlotModelStyle(model, this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush);
            plotView.Model = model;
        }

        /// <summary>
        /// Builds a uniform rows × cols star-sized grid inside row 1 of PART_Grid and puts one
        /// panel per PluginTypes entry into it. Statistics entries become the data-grid panel;
        /// every other entry becomes a chart panel.
        /// </summary>
        private void SetGrid()
        {
            if (grid == null)
            {
                grid = Core.VisualTreeOper.FindFirstVisualChild<Grid>(this, "PART_Grid");
                // Without the template's grid there is nowhere to place panels, so the layout is
                // left unbuilt.
                if (grid == null) return;
            }
            // A layout of two characters or fewer is ignored, and the existing panels are kept;
            // "3,2" has length 3 and passes.
            if (AlphaLayout.Length <= 2) return;
            // Cleared before parsing, so if parsing throws, the list is left empty and later
            // results find no panels.
            plotViewslst.Clear();
            try
            {
                // For "3,2", rows is 3 and cols is 2. A non-digit character makes Convert throw,
                // and the catch below swallows it.
                int rows = Convert.ToInt32(AlphaLayout.Substring(0, 1));
                int cols = Convert.ToInt32(AlphaLayout.Substring(AlphaLayout.Length - 1, 1));
                // Children that are Border elements are kept; other children, including a panel
                // grid built by an earlier call, are removed.
                for (int i = 0; i < grid.Children.Count; i++)
                {
                    if (!(grid.Children[i] is Border))
                    {
                        grid.Children.Remove(grid.Children[i]);
                    }
                }
                Grid grid1 = new Grid();
                for (int i = 0; i < rows; i++)
                {
                    grid1.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                }
                for (int i = 0; i < cols; i++)
                {
                    grid1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                }
                // Row 1 of the outer grid holds the generated panels; row 0 and the Border
                // children are left to the template.
                Grid.SetRow(grid1, 1);  //将窗口的容器设置为第二行
                grid.Children.Add(grid1);

                for (int i = 0; i < PluginTypes.Count; i++)
                {
                    // Fills left to right, then top to bottom: with cols = 2, index 3 goes to row
                    // 1, column 1. When an index goes past rows × cols, WPF places that panel in
                    // the last row, on top of the panels already there.
                    int row = i / cols;
                    int col = i % cols;
                    // Every type except Statistics becomes a chart panel and is registered in
                    // plotViewslst so ReLoadChart can find it.
                    if (PluginTypes[i] != ChartPluginType.Statistics)
                    {
                        SimpleChartUC simpleChartUC = new SimpleChartUC(PluginTypes[i]);
                        plotViewslst.Add(simpleChartUC);
                        Grid.SetRow(simpleChartUC, row);
                        Grid.SetColumn(simpleChartUC, col);
                        grid1.Children.Add(simpleChartUC);
                        continue;


                    }
                    SimpleDataGridUC dataGridUC = new SimpleDataGridUC(PluginTypes[i]);
                    // If PluginTypes holds several Statistics entries, each gets a table, but only
                    // the last one is kept in this field and filled with data.
                    simpleDataGridUC = dataGridUC;
                    Grid.SetRow(dataGridUC, row);
                    Grid.SetColumn(dataGridUC, col);
                    grid1.Children.Add(dataGridUC);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sizes a chart panel to its category count so that large heat maps can scroll instead of
        /// being squeezed into the cell.
        /// </summary>
        private void SetPlotViewScrollView(SimpleChartUC item)
        {
            // Statistics and the simple-rate line chart are excluded; the remaining charts are
            // expected to use category axes.
            if (item == null || (item.ChartPluginType == ChartPluginType.Statistics || item.ChartPluginType == ChartPluginType.SimRateLine)) return;

            // A CategoryAxis on the left holds the row labels, so it sets the height.
            var xAxis = item.plotView.Model.Axes.FirstOrDefault(p => p.Position == AxisPosition.Left) as OxyPlot.Axes.CategoryAxis;
            if (xAxis != null)
            {
                var source = xAxis.ItemsSource.Cast<string>();
                if (source != null && source.Count() > 4)
                {
                    // More than 4 labels uses 40 pixels per label plus 100; for example, 10 labels
                    // give 10 × 40 + 100 = 500.
                    item.plotView.Height = source.Count() * 40 + 100;  //设置展示图的h
                }
                else
                {
                    // With four or fewer labels the chart fills its border less 20 pixels, using
                    // the border's ActualHeight as it is at the time of the call.
                    item.plotView.Height = item.bor.ActualHeight - 20;
                }
            }

            // A CategoryAxis at the bottom holds the column labels, so it sets the width.
            var yAxis = item.plotView.Model.Axes.FirstOrDefault(p => p.Position == AxisPosition.Bottom) as OxyPlot.Axes.CategoryAxis;
            if (yAxis != null)
            {
                var source = yAxis.ItemsSource.Cast<string>();
                if (source != null && source.Count() > 6)
                {
                    // More than 6 labels uses 40 pixels per label plus 500; for example, 8 labels
                    // give 8 × 40 + 500 = 820.
                    item.plotView.Width = source.Count() * 40 + 500;  //设置每个展示图的宽度

                }
                else
                {
                    // With six or fewer labels the chart takes the border's current ActualWidth
                    // less 20 pixels.
                    item.plotView.Width = item.bor.ActualWidth - 20;
                }
            }
        }
    }
}
