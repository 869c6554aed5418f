/*
 * Draws a set of dated value series for one symbol as lines on a StockChartX chart, with a legend
 * list beside it, and lets the user narrow the shown date range. The chart and legend ItemsControl
 * are found in the template on the first Loaded event. Before that, ShowChartSeries cannot run and
 * date changes skip the redraw. DisplayTimeSlice is the single drawing path; it remembers the
 * symbol and series it gets, so the StartTime/EndTime callbacks and the year buttons redraw the
 * same data with a new window.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service;
using QUABERIX.Core;
using ModulusFE;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static QUABERIX.Core.VisualTreeOper;
using System.Windows.Input;
using QUABERIX.Common.Controls;
using Color = System.Windows.Media.Color;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock
{
    public class QuaberixAlphaChart : ComponentBase
    {
        /// <summary>
        /// 标记控件是否加载完毕。
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// Found in the template by Initialize and null before Loaded; DisplayTimeSlice,
        /// ShowChartSeries and the year-button command use it without a null check.
        /// </summary>
        private ModulusFE.StockChartX _chart = null;
        //保存股票代码。
        private string _symbol = string.Empty;

        static QuaberixAlphaChart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixAlphaChart), new FrameworkPropertyMetadata(typeof(QuaberixAlphaChart)));
        }

        public QuaberixAlphaChart()
        {
            Loaded += QuaberixAlphaChart_Loaded;
            // The registered defaults are one GUID made at registration and shared by every
            // instance. Each control therefore sets fresh names here, so its radio buttons do not
            // join the groups of another chart.
            SetCurrentValue(RadioButtonGroupNameProperty, System.Guid.NewGuid().ToString());
            SetCurrentValue(DateRadioButtonGroupNameProperty, System.Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Each control builds its own AlphaContext, whose constructor logs in through
        /// AlphaStatic.LoginInfo, so login must happen before this control is created.
        /// </summary>
        public AlphaContext Context { get; set; } = new AlphaContext();

        public ObservableCollection<AlphaChartSeries> ItemSource { get; set; }
            = new ObservableCollection<AlphaChartSeries>();

        private void QuaberixAlphaChart_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree; the flag makes
            // Initialize and its mouse handlers run only once.
            if (_isLoaded) return;
            _isLoaded = true;
            Initialize();
        }

        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(DateTime?), typeof(QuaberixAlphaChart), new FrameworkPropertyMetadata(null, OnSelectedDateTimeChanged));

        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(DateTime?), typeof(QuaberixAlphaChart), new FrameworkPropertyMetadata(null, OnSelectedDateTimeChanged));

        /// <summary>
        /// Holds the parameter of the selected year button as text, or "0" when none is selected;
        /// it binds two-way by default so the view can reflect the choice.
        /// </summary>
        public static readonly DependencyProperty IsCheckTimeProperty = DependencyProperty.Register("IsCheckTime", typeof(string), typeof(QuaberixAlphaChart),
            new FrameworkPropertyMetadata("0", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DateTime? StartTime { get { return (DateTime?)GetValue(StartTimeProperty); } set { SetValue(StartTimeProperty, value); } }

        public DateTime? EndTime { get { return (DateTime?)GetValue(EndTimeProperty); } set { SetValue(EndTimeProperty, value); } }
        private static void OnSelectedDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = d as QuaberixAlphaChart;
            // _chart is only assigned in Initialize; a date changed before Loaded skips the
            // redraw.
            if (chart._chart != null)
                chart.DisplayTimeSlice(chart._symbol, chart._chartSeriesCache, chart.StartTime, chart.EndTime);
            // Any change of either date clears the selected year button, because the dates now
            // define the range.
            chart.IsCheckTime = "0";
        }

        public string IsCheckTime { get { return (string)GetValue(IsCheckTimeProperty); } set { SetValue(IsCheckTimeProperty, value); } }



        public static readonly DependencyProperty RadioButtonGroupNameProperty = DependencyProperty.Register("RadioButtonGroupName", typeof(string), typeof(QuaberixRadioButton),
            new PropertyMetadata(System.Guid.NewGuid().ToString()));

        public static readonly DependencyProperty DateRadioButtonGroupNameProperty = DependencyProperty.Register("DateRadioButtonGroupName", typeof(string), typeof(QuaberixRadioButton),
            new PropertyMetadata(System.Guid.NewGuid().ToString()));

        public string RadioButtonGroupName
        {
            get { return (string)GetValue(RadioButtonGroupNameProperty); }
            set { SetValue(RadioButtonGroupNameProperty, value); }
        }

        public string DateRadioButtonGroupName
        {
            get { return (string)GetValue(DateRadioButtonGroupNameProperty); }
            set { SetValue(DateRadioButtonGroupNameProperty, value); }
        }


        public static readonly RoutedEvent SelectedPeriodChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedPeriodChanged", RoutingStrategy.Bubble, typeof(SelectedPeriodChangedEventHandler), typeof(QuaberixAlphaChart));

        public event SelectedPeriodChangedEventHandler SelectedPeriodChanged
        {
            add { this.AddHandler(SelectedPeriodChangedEvent, value); }
            remove { this.RemoveHandler(SelectedPeriodChangedEvent, value); }
        }

        private void RaiseSelectedChangedEvent(int period)
        {
            var arg = new SelectedPeriodChangedEventArgs(period);
            arg.RoutedEvent = SelectedPeriodChangedEvent;
        }

        public static readonly DependencyProperty ProfitPeriodProperty = DependencyProperty.Register("ProfitPeriod", typeof(int), typeof(QuaberixAlphaChart), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int ProfitPeriod
        {
            get { return (int)GetValue(ProfitPeriodProperty); }
            set { SetValue(ProfitPeriodProperty, value); }
        }


        /// <summary>
        /// A new command object is created on every read of this property.
        /// </summary>
        public ICommand RadioCommand
        {
            get
            {
                return new RelayCommand<object>(c =>
                {
                    var rdb = c as RadioButton;
                    if (rdb == null)
                        return;
                    var tag = (string)rdb.Tag;
                    if (string.IsNullOrEmpty(tag))
                        return;
                    // Month, week and day tags map to 2, 1 and 0; any other tag leaves
                    // ProfitPeriod unchanged.
                    if (tag == "月")
                        ProfitPeriod = 2;
                    else if (tag == "周")
                        ProfitPeriod = 1;
                    else if (tag == "日")
                        ProfitPeriod = 0;
                });
            }
        }

        public ICommand CheckBoxCommand
        {
            get
            {
                return new RelayCommand<object>(c =>
                {
                    var chk = c as CheckBox;
                    if (chk == null)
                        return;
                    var tag = (string)chk.Tag;
                    if (string.IsNullOrEmpty(tag))
                        return;
                    if (_chart == null)
                        return;
                    var s = _chart.GetSeriesByName(tag);
                    if (s == null)
                        return;
                    // The tag must equal a series title given to AddSeries; an indeterminate check
                    // box hides the series.
                    s.Visible = chk.IsChecked.HasValue ? chk.IsChecked.Value : false;
                    _chart.Update();
                });
            }
        }

        public ICommand ButtonClickCommand
        {
            get
            {
                return new RelayCommand<object>(c =>
                {
                    // With nothing cached there is nothing to slice, so the year selection is
                    // cleared and the dates are left as they are.
                    if(_chartSeriesCache == null || !( _chartSeriesCache.Count > 0))
                    {
                        IsCheckTime = "0";
                        return;
                    }

                    // The parameter is the number of years as text; text that is not an integer
                    // makes int.Parse throw.
                    var year = int.Parse(c.ToString());
                    if (year <= 0)
                        return;
                    // Clearing a date that was set fires OnSelectedDateTimeChanged, which redraws
                    // with no date window and resets IsCheckTime to "0". That is why IsCheckTime
                    // is set only at the end.
                    EndTime = null;
                    StartTime = null;
                    var endPoint = _chart.LastTimeStamp;
                    // A last timestamp at or below DateTime.MinValue is taken as an empty chart;
                    // the command then stops with the dates already cleared.
                    if (endPoint <= DateTime.MinValue)
                        return;
                    // For a parameter of 3, the window is the three years ending at the chart's
                    // last timestamp. It is passed directly, so StartTime and EndTime stay empty
                    // while the slice is shown.
                    var beginPoint = endPoint.AddYears(-year);
                    DisplayTimeSlice(_symbol, _chartSeriesCache, beginPoint, endPoint);
                    IsCheckTime = c.ToString();
                });
            }
        }

        /// <summary>
        /// Hides the base Initialize; it runs from the first Loaded event, when the template parts
        /// exist.
        /// </summary>
        private new void Initialize()
        {
            if (_chart == null)
            {
                _chart = VisualTreeOper.FindFirstVisualChild<ModulusFE.StockChartX>(this, "PART_Chart");
                if (_chart != null)
                {
                    // The info panel and crosshairs show only while the mouse is over the chart;
                    // they start hidden.
                    _chart.MouseEnter += (a, b) =>
                    {
                        _chart.InfoPanelPosition = InfoPanelPositionEnum.TopRight;
                        _chart.CrossHairs = true;
                        _chart.CrossHairsText = true;
                    };

                    _chart.MouseLeave += (a, b) =>
                    {
                        _chart.InfoPanelPosition = InfoPanelPositionEnum.Disable;
                        _chart.CrossHairs = false;
                        _chart.CrossHairsText = false;
                    };


                    _chart.CrossHairs = false;
                    _chart.CrossHairsText = false;
                }
            }

            if (_itemsControl == null)
            {
                _itemsControl = VisualTreeOper.FindFirstVisualChild<ItemsControl>(this, "PART_ItemsControl");
                // The legend lists ItemSource, which DisplayTimeSlice clears and refills on every
                // redraw.
                _itemsControl.ItemsSource = ItemSource;
            }
        }

        private ItemsControl _itemsControl = null;

        private void DisplayTimeSlice(string symbol, List<AlphaChartSeries> chartSeries, DateTime? start, DateTime? end)
        {
            // Equal dates are rejected too; on rejection the cache, symbol and chart are left as
            // they were.
            if (start.HasValue && end.HasValue && start >= end)
            {
                Context.MessageBox.Show("时间选择不正确，请重新选择！");
                return;
            }
            // Stored before the empty check below, so an empty symbol or list is remembered as
            // well, and later date changes redraw an empty chart.
            _chartSeriesCache = chartSeries;
            _symbol = symbol;
            // Freeze holds off redrawing while the chart is rebuilt. The finally block always
            // calls Melt and Update, including after the early returns and after an exception.
            _chart.Freeze();
            try
            {
                // Clear empties the legend and the chart, and InitializeChart then reapplies the
                // chart settings on every redraw.
                Clear();
                if (string.IsNullOrEmpty(symbol) || chartSeries == null || chartSeries.Count <= 0)
                    return;
                _chart.Symbol = symbol.ToString();
                InitializeChart();
                // Series without points are left out of both the chart and the legend.
                var validHis = chartSeries.Where(a => a.DataSource != null && a.DataSource.Count > 0);

                if (validHis == null)
                    return;

                validHis.ToList()?.ForEach(c =>
                {

                    var s = _chart.AddSeries(c.Title, 0);
                    s.SmoothLineChart = false;
                    s.Visible = c.Visible;
                    s.StrokeColor = c.Color;
                    // Stroke, up and down colours all take the series colour, so each line is
                    // drawn in a single colour.
                    s.UpColor = c.Color;
                    s.DownColor = c.Color;
                    ItemSource.Add(c);
                    if (c.DataSource != null)
                    {
                        c.DataSource.ForEach(a =>
                        {
                            // If either bound is missing, every point is added, so a single date
                            // acts as no filter. Otherwise both bounds are inclusive and only the
                            // date part is compared, so a point stamped late on the end day is
                            // still kept.
                            if (!start.HasValue || !end.HasValue)
                                _chart.AppendValue(c.Title, a.Key, a.Value);
                            else if (a.Key.Date >= start.Value.Date && a.Key.Date <= end.Value.Date)
                                _chart.AppendValue(c.Title, a.Key, a.Value);
                        });
                    }

                });
                // Starting at record 0 with all records displayed makes the whole sliced range
                // visible.
                _chart.FirstVisibleRecord = 0;
                _chart.DisplayAllRecords = true;
            }
            catch (Exception ex)
            {
                // Errors while drawing are logged through the context logger and not rethrown,
                // leaving whatever was drawn so far.
                Context.Log.LogException(ex);
            }
            finally
            {
                _chart.Melt();
                _chart.Update();
            }
        }

        /// <summary>
        /// Called after Clear and before any series is added.
        /// </summary>
        private void InitializeChart()
        {
            try
            {
                _chart.HideInfoPanelAndCrossHair();
                _chart.IsChartScrollerVisible = false;
                _chart.ShowInfoPanelAndCrossHairs = true;
                _chart.CrossHairsText = false;
                _chart.YAxisWidth = 70;
                //需要这行代码显示高开低收信息，否则不显示。
                ChartHelper.SetStyle(_chart);
                _chart.ScaleAlignment = ScaleAlignmentTypeEnum.Left;

                _chart.CandleUpHollow = true;
                _chart.CandleUpOutlineColor = _chart.UpColor;
                _chart.CrossHairsTextHorizontalAlignment = HorizontalAlignment.Left;
                // Crosshair text and the calendar axis both show dates as yyyy-MM-dd, matching the
                // day-level filter in DisplayTimeSlice.
                _chart.CrossHairsTextTimeFormat = "yyyy-MM-dd";
                _chart.CalenderXAxisDateTimeFormat = "yyyy-MM-dd";
                _chart.InfoPanelCaptionWidth = 75;
                _chart.InfoPanelValueWidth = 85;
                _chart.DisableZoomArea = true;
                // No cap on visible records, so a long history is not cut down.
                _chart.MaxVisibleRecords = int.MaxValue;
                // The info panel starts disabled; the mouse handlers set up in Initialize turn it
                // on and off.
                _chart.InfoPanelPosition = InfoPanelPositionEnum.Disable;
                _chart.DisplayTitles = false;
                _chart.UseLineSeriesUpDownColors = false;

                var cp0 = _chart.AddChartPanel();
                cp0.ShowHighLowPriceText = false;
                cp0.IncludeLineStudiesInSeriesMinMax = true;
                cp0.YAxisUseUpDownColors = false;
                cp0.LeftYAxisDisplayMode = YAxisDisplayMode.Edge;
                cp0.RightYAxisDisplayMode = YAxisDisplayMode.Hide;
                cp0.YAxesBackground = ChartHelper.GetResource("QuaberixAlphaStockChart_Background");
                _chart.CalendarBackground = ChartHelper.GetResource("QuaberixAlphaStockChart_Background");
            }
            catch (Exception ex)
            {
                Context.Log.LogException(ex);
            }
        }

        public void Clear()
        {
            // The null checks let Clear run before the template parts are found.
            if (ItemSource != null)
                ItemSource.Clear();
            if (_chart != null)
                _chart.ClearAll();
        }

        /// <summary>
        /// The series last passed to DisplayTimeSlice; the date callbacks and the year buttons
        /// redraw from it.
        /// </summary>
        List<AlphaChartSeries> _chartSeriesCache = null;
        public void ShowChartSeries(string symbol, List<AlphaChartSeries> chartSeries)
        {
            // A call for the symbol already shown is ignored even if chartSeries differs. symbol
            // must not be null, and the control must have loaded so that _chart exists.
            if (_chart.Symbol == symbol.ToString())
                return;
            // The current StartTime and EndTime, when both are set, limit the points shown.
            DisplayTimeSlice(symbol, chartSeries, StartTime, EndTime);
        }

    }
}
